// Stand-in for the host's sequence controller: the contexts of the variable description
// sequences; the host sets the platform and the descriptions before it runs the sequence.
using System.Collections.Generic;
using torneTec.Common.BasicVarDesc;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer;
using torneTec.ControlDesk.VariablesManagementInterfaces.Model;
using torneTec.ControlDeskSequenceController.Interfaces.Context;

namespace torneTec.ControlDeskSequenceController.Interfaces
{
    /// <summary>The context of a sequence run on the variable description of a platform.</summary>
    public class CSCVariableDescriptionContext : CSCContext
    {
        /// <summary>Gets or sets the id of the platform.</summary>
        public string PlatformId { get; set; }

        /// <summary>Gets or sets whether the platform is to be connected again afterwards.</summary>
        public bool ReconnectPlatform { get; set; }
    }

    /// <summary>The context of a variable description publication.</summary>
    public sealed class CSCContextPublishVariableDescription : CSCVariableDescriptionContext, ICSCContextPublishVariableDescription, ICSCContextCreateRasterService
    {
        /// <summary>Gets or sets the variable description that is published.</summary>
        public IVariableDescription NewVariableDescription { get; set; }

        /// <inheritdoc/>
        public Dictionary<string, string> MemberPlatformAssignment { get; set; }

        /// <inheritdoc/>
        public IRasterService RasterService { get; set; }
    }

    /// <summary>The context of a variable description withdrawal.</summary>
    public sealed class CSCContextWithdrawVariableDescription : CSCVariableDescriptionContext, ICSCContextWithdrawVariableDescription
    {
        /// <summary>Gets or sets the variable description that is withdrawn.</summary>
        public IVariableDescription OldVariableDescription { get; set; }
    }

    /// <summary>The context of a transport layer change.</summary>
    public sealed class CSCContextChangeTransportLayer : CSCVariableDescriptionContext, ICSCContextChangeTransportLayer
    {
        /// <summary>Gets or sets the variable description whose rasters follow the new transport layer.</summary>
        public IVDVariableDescription VariableDescription { get; set; }
    }

    /// <summary>The context of a variable description reload.</summary>
    public sealed class CSCContextReloadVariableDescription : CSCVariableDescriptionContext, ICSCContextReloadVariableDescription
    {
    }

    /// <summary>The context of a variable description activation.</summary>
    public sealed class CSCContextActivateVariableDescription : CSCVariableDescriptionContext, ICSCContextActivateVariableDescription
    {
    }

    /// <summary>The context of a variable description addition.</summary>
    public sealed class CSCContextAddVariableDescription : CSCVariableDescriptionContext, ICSCContextAddVariableDescription
    {
    }

    /// <summary>The context of a variable description deletion.</summary>
    public sealed class CSCContextDeleteVariableDescription : CSCVariableDescriptionContext, ICSCContextDeleteVariableDescription
    {
    }
}
