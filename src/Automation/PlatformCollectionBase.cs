using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;

namespace torneTec.PlatformManagement.Automation
{
    /// <summary>
    /// Which platforms a platform collection holds.
    /// </summary>
    public enum PlatformFilter
    {
        /// <summary>The platforms of the experiment.</summary>
        Experiment,
        /// <summary>The platforms of the project.</summary>
        Project,
        /// <summary>The active platforms.</summary>
        Active,
    }

    /// <summary>
    /// Versions of the platform automation interface.
    /// </summary>
    public enum AutomationAPIVersion
    {
        /// <summary>Version 1.</summary>
        V1,
        /// <summary>Version 2.</summary>
        V2,
    }

    /// <summary>
    /// The automation collection of platforms.
    /// </summary>
    public interface IPmPlatforms
    {
        /// <summary>Gets the number of platforms.</summary>
        int Count { get; }

        /// <summary>Creates a platform of the type.</summary>
        object Add(PlatformType PlatformType);

        /// <summary>Adds a registered platform to the experiment.</summary>
        bool AddExistingPlatform(object Index);

        /// <summary>Adds a registered platform to the experiment under a new name.</summary>
        bool AddExistingWithCustomName(object Index, string PlatformName);

        /// <summary>Adds a global platform (no longer supported).</summary>
        bool AddProjectPlatform(object Index);

        /// <summary>Creates a platform of the type with the name.</summary>
        object AddWithCustomName(PlatformType PlatformType, string PlatformName);

        /// <summary>Tells whether the platform is in the collection.</summary>
        bool Contains(object Index);

        /// <summary>Enumerates the platforms.</summary>
        IEnumerator GetEnumerator();

        /// <summary>Gets a platform by name or position.</summary>
        object Item(object Index);

        /// <summary>Removes a platform.</summary>
        void Remove(object Index);

        /// <summary>Removes all platforms.</summary>
        bool RemoveAll();

        /// <summary>Renames a platform.</summary>
        void Rename(object Index, string NewPlatformName);
    }

    /// <summary>
    /// A list of platform objects addressed by name or position.
    /// </summary>
    public abstract class PlatformCollectionBase : IDisposable
    {
        /// <summary>Guards the platform list.</summary>
        protected readonly object _syncRoot = new object();

        /// <summary>
        /// Initializes a new collection with the filter on the feature manager.
        /// </summary>
        protected PlatformCollectionBase(PlatformFilter filter, IFeatureManager featureManager)
        {
            PlatformFilter = filter;
            FeatureManager = featureManager;
        }

        /// <summary>Gets the filter.</summary>
        public PlatformFilter PlatformFilter { get; }

        /// <summary>Gets the feature manager.</summary>
        protected IFeatureManager FeatureManager { get; }

        /// <summary>Gets the platforms.</summary>
        protected List<IPlatformObject> PlatformList { get; } = new List<IPlatformObject>();

        /// <summary>Gets the number of platforms.</summary>
        public int Count
        {
            get { lock (_syncRoot) { return PlatformList.Count; } }
        }

        /// <summary>Adds the platform to the list unless it is there.</summary>
        protected void AddPlatformToList(IPlatformObject platform)
        {
            lock (_syncRoot)
            {
                if (platform != null && !PlatformList.Contains(platform))
                {
                    PlatformList.Add(platform);
                }
            }
        }

        /// <summary>Removes the platform from the list.</summary>
        protected void RemovePlatformFromList(IPlatformObject platform)
        {
            lock (_syncRoot)
            {
                PlatformList.Remove(platform);
            }
        }

        /// <summary>Creates a platform of the type.</summary>
        public object Add(PfmPlatformType platformType)
        {
            return InternalAdd(platformType, null);
        }

        /// <summary>Tells whether a platform of the name or position is in the list.</summary>
        public bool Contains(object index)
        {
            return Find(index) != null;
        }

        /// <summary>Enumerates a copy of the list.</summary>
        public IEnumerator GetEnumerator()
        {
            lock (_syncRoot)
            {
                return PlatformList.ToList().GetEnumerator();
            }
        }

        /// <summary>Gets the platform of the name or position; throws when there is none.</summary>
        public object Item(object index)
        {
            return Find(index) ?? throw new ArgumentOutOfRangeException(nameof(index));
        }

        /// <summary>Removes the platform of the name or position.</summary>
        public void Remove(object index)
        {
            IPlatformObject platform = (IPlatformObject)Item(index);
            if (RemovePlatformObject(platform))
            {
                RemovePlatformFromList(platform);
            }
        }

        /// <summary>Removes all platforms; true when each removal succeeded.</summary>
        public bool RemoveAll()
        {
            List<IPlatformObject> platforms;
            lock (_syncRoot)
            {
                platforms = PlatformList.ToList();
            }
            bool result = true;
            foreach (IPlatformObject platform in platforms)
            {
                if (RemovePlatformObject(platform))
                {
                    RemovePlatformFromList(platform);
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>Renames the platform of the name or position as automation does (refused when not allowed or online).</summary>
        public void Rename(object index, string newName)
        {
            IPlatformObject platform = (IPlatformObject)Item(index);
            if (FeatureManager.GetFeature("AddPlatform") is FeatureProvider.IxvaZo.AddPlatformProvider addPlatform)
            {
                addPlatform.RenamePlatformDisplaynameInternal(platform, newName);
            }
        }

        /// <summary>Creates a platform of the type with the name.</summary>
        protected abstract object InternalAdd(PfmPlatformType platformType, string customName);

        /// <summary>Removes the platform object; true on success.</summary>
        protected abstract bool RemovePlatformObject(IPlatformObject po);

        /// <summary>Releases the collection.</summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Releases the collection.</summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        private IPlatformObject Find(object index)
        {
            lock (_syncRoot)
            {
                if (index is string name)
                {
                    return PlatformList.FirstOrDefault(p => string.Equals(p.PoExperimentName, name, StringComparison.OrdinalIgnoreCase) || string.Equals(p.PoDisplayName, name, StringComparison.OrdinalIgnoreCase));
                }
                if (index is IPlatformObject platform)
                {
                    return PlatformList.Contains(platform) ? platform : null;
                }
                int position = Convert.ToInt32(index);
                return position >= 0 && position < PlatformList.Count ? PlatformList[position] : null;
            }
        }
    }
}
