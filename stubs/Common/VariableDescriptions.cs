// Stand-in for the host's variable description and raster service interfaces.
using System;

namespace torneTec.ControlDesk.VariablesManagementInterfaces.Model
{
    /// <summary>Information about a variable description.</summary>
    public interface IVDInformation
    {
        /// <summary>Gets the name of the variable description.</summary>
        string Name { get; }
    }

    /// <summary>A variable description of a platform.</summary>
    public interface IVDVariableDescription
    {
        /// <summary>Gets the information about the description.</summary>
        IVDInformation Information { get; }
    }
}

namespace torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer
{
    /// <summary>The raster service of a variable description.</summary>
    public interface IRasterService : IDisposable
    {
    }
}

namespace torneTec.ControlDesk.VariablesManagementInterfaces.Model
{
    /// <summary>A variable description as the sequences hand it on.</summary>
    public interface IVariableDescription
    {
        /// <summary>Gets whether the description covers several cores.</summary>
        bool IsMultiCore { get; }

        /// <summary>Gets the wrapper by which the description is known to the platforms.</summary>
        IVDVariableDescription VarDescWrapper { get; }
    }

    /// <summary>A variable description of the host, known by its name; it is its own wrapper and information.</summary>
    public sealed class HostVariableDescription : IVariableDescription, IVDVariableDescription, IVDInformation
    {
        /// <summary>Initializes the description of the name.</summary>
        public HostVariableDescription(string name)
        {
            Name = name;
        }

        /// <inheritdoc/>
        public string Name { get; }

        /// <inheritdoc/>
        public bool IsMultiCore => false;

        /// <inheritdoc/>
        public IVDVariableDescription VarDescWrapper => this;

        /// <inheritdoc/>
        public IVDInformation Information => this;

        /// <inheritdoc/>
        public override string ToString() => Name;
    }
}
