// The host stand-in's automation objects: what an automation client reaches besides the features.
using System;
using System.Linq;
using torneTec.Common.PlatformServices;

namespace Host
{
    /// <summary>A running host with the plug-in loaded: the objects automation calls go to.</summary>
    public partial class HostSession
    {
        /// <summary>
        /// The object a call goes to: a feature, the host's platform object manager or its sequence
        /// controller (by these names), then ".Member[:arg...]" steps to the objects they hand out.
        /// </summary>
        private object CallTarget(string path)
        {
            string[] steps = path.Split('.');
            object target = steps[0] == "PlatformObjectManager" ? FeatureManager.PlatformObjectAccess
                : steps[0] == "SequenceController" ? SequenceController : FeatureManager.GetFeature(steps[0]);
            foreach (string[] step in steps.Skip(1).Select(s => s.Split(':')))
            {
                target = target == null ? null : Call(target, step[0], step.Skip(1).ToArray());
            }
            return target ?? throw new ArgumentException("No object " + path);
        }
    }
}
