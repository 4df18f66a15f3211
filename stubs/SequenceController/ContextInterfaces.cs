// Stand-in for the host's sequence controller: the context interfaces of the variable description
// sequences, the outcome of a local measurement start and the client identity under its other namespace.
using System.Collections.Generic;
using torneTec.Common.BasicVarDesc;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer;
using torneTec.ControlDesk.VariablesManagementInterfaces.Model;

namespace torneTec.ControlDeskSequenceController.Enums
{
    /// <summary>The outcome of a local measurement start (like OnlineCalibrationTransitionResults).</summary>
    public enum MeasurementTransitionResults
    {
        /// <summary>The measurement started.</summary>
        Success,
        /// <summary>The measurement did not start.</summary>
        Failed,
    }
}

namespace torneTec.ControlDeskSequenceController.Interfaces.Context
{
    /// <summary>The context of a variable description publication.</summary>
    public interface ICSCContextPublishVariableDescription : ICSCContext
    {
        /// <summary>Gets the id of the platform.</summary>
        string PlatformId { get; }

        /// <summary>Gets the variable description that is published.</summary>
        IVariableDescription NewVariableDescription { get; }

        /// <summary>Gets or sets the experiment names of the members of a multicore platform by their variable description names.</summary>
        Dictionary<string, string> MemberPlatformAssignment { get; set; }
    }

    /// <summary>The context in which a platform creates the raster service of a variable description.</summary>
    public interface ICSCContextCreateRasterService : ICSCContext
    {
        /// <summary>Gets or sets the raster service the platform created.</summary>
        IRasterService RasterService { get; set; }
    }

    /// <summary>The context of a variable description withdrawal.</summary>
    public interface ICSCContextWithdrawVariableDescription : ICSCContext
    {
        /// <summary>Gets the id of the platform.</summary>
        string PlatformId { get; }

        /// <summary>Gets the variable description that is withdrawn.</summary>
        IVariableDescription OldVariableDescription { get; }
    }

    /// <summary>The context of a transport layer change.</summary>
    public interface ICSCContextChangeTransportLayer : ICSCContext
    {
        /// <summary>Gets the id of the platform.</summary>
        string PlatformId { get; }

        /// <summary>Gets the variable description whose rasters follow the new transport layer.</summary>
        IVDVariableDescription VariableDescription { get; }
    }

    /// <summary>The context of a variable description reload.</summary>
    public interface ICSCContextReloadVariableDescription : ICSCContext
    {
        /// <summary>Gets the id of the platform.</summary>
        string PlatformId { get; }

        /// <summary>Gets or sets whether the platform is to be connected again afterwards.</summary>
        bool ReconnectPlatform { get; set; }
    }

    /// <summary>The context of a variable description activation.</summary>
    public interface ICSCContextActivateVariableDescription : ICSCContext
    {
        /// <summary>Gets the id of the platform.</summary>
        string PlatformId { get; }

        /// <summary>Gets or sets whether the platform is to be connected again afterwards.</summary>
        bool ReconnectPlatform { get; set; }
    }

    /// <summary>The context of a variable description addition.</summary>
    public interface ICSCContextAddVariableDescription : ICSCContext
    {
        /// <summary>Gets the id of the platform.</summary>
        string PlatformId { get; }

        /// <summary>Gets or sets whether the platform is to be connected again afterwards.</summary>
        bool ReconnectPlatform { get; set; }
    }

    /// <summary>The context of a variable description deletion.</summary>
    public interface ICSCContextDeleteVariableDescription : ICSCContext
    {
        /// <summary>Gets the id of the platform.</summary>
        string PlatformId { get; }
    }
}

namespace ControlDeskSequenceControllerInterfaces
{
    /// <summary>The client identity as DeviceCoordinatorProvider.SequenceUnregistrationAndCalibrationChecks.cs names it (only this using is in scope there); the same identity as the torneTec one.</summary>
    public interface ICSCClientIdentity : torneTec.ControlDeskSequenceController.Interfaces.ICSCClientIdentity
    {
    }
}
