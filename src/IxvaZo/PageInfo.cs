/*
 * Immutable pair of a property object and its priority, both set once in the constructor and
 * exposed read-only through the IPageInfo members.
 */
namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    internal class PageInfo : InterfaceDefinitions.PlatformManagement.IPageInfo
    {
        private int priority;
        private object propertyObject;

        internal PageInfo(object propObject, int pagePriotity)
        {
            priority = pagePriotity;
            propertyObject = propObject;
        }

        public object PropertyObject
        {
            get { return propertyObject;}
        }

        public int Priority
        {
            get { return priority; }
        }
    }
} // namespace
