// Stands in for the host's progress bar: the context through which a running job drives the bar.
namespace torneTec.ControlDesk.ProgressBar
{
    /// <summary>The progress bar a running job reports to.</summary>
    public interface IProgressContext
    {
        /// <summary>Gets or sets the current value.</summary>
        int Value { get; set; }

        /// <summary>Gets or sets the smallest value.</summary>
        int Minimum { get; set; }

        /// <summary>Gets or sets the largest value.</summary>
        int Maximum { get; set; }

        /// <summary>Gets or sets whether the bar shows no value, only activity.</summary>
        bool IsIndeterminate { get; set; }

        /// <summary>Gets or sets the status text.</summary>
        string Status { get; set; }
    }
}
