// The host stand-in's automation client that watches the events of a feature: each event raised is
// printed with its arguments.
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Host
{
    /// <summary>A running host with the plug-in loaded: the events an automation client watches.</summary>
    public partial class HostSession
    {
        private bool ExecuteWatch(string command, string[] args)
        {
            if (command != "watch")
            {
                return false;
            }
            object source = FeatureManager.GetFeature(args[0]) ?? throw new ArgumentException("No feature " + args[0]);
            MethodInfo print = typeof(HostSession).GetMethod(nameof(PrintEvent), BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (EventInfo info in source.GetType().GetEvents())
            {
                ParameterExpression[] parameters = info.EventHandlerType.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
                Expression body = Expression.Call(Expression.Constant(this), print, Expression.Constant(args[0] + "." + info.Name),
                    Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object)))));
                info.AddEventHandler(source, Expression.Lambda(info.EventHandlerType, body, parameters).Compile());
            }
            output.WriteLine("Watching the events of " + args[0]);
            return true;
        }

        private void PrintEvent(string name, object[] args)
        {
            output.WriteLine("Event " + name + "(" + string.Join(", ", args.Where(a => !(a is EventArgs)).Select(Show)) + ")");
        }
    }
}
