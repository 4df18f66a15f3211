// Stand-in for the host's sequence controller: namespaces the files name in a using that hold
// no type the plug-in needs.
namespace torneTec.ControlDeskSequenceController.Behavior
{
    // The sequence behaviour types of the host; the plug-in uses none of them.
}

namespace torneTec.ControlDeskNG.SequenceControllerInterfaces
{
    // The NG sequence controller interfaces of the host; the plug-in uses none of them.
}
