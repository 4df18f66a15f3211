// Stand-in for the host's platform object manager: the registry of platform objects and of the
// seekers of the platform types, the host's platform name server, the register information of
// real platforms and the assignment manager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using torneTec.Common.Serialization;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Assignment;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.PlatformManagement.Automation;

namespace torneTec.Common.FeatureManager
{
    /// <summary>The host's platform object manager.</summary>
    public class HostPlatformObjectManager : IPlatformObjectAccess, IPlatformObjectManager2, IPlatformObjectAccessInternal, IPlatformObjectManager
    {
        private const long SeekerObjectType = 1;
        private readonly Dictionary<string, IPlatformObject> platforms = new Dictionary<string, IPlatformObject>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, IPlatformObject> seekers = new Dictionary<string, IPlatformObject>();
        private readonly Dictionary<PlatformFilter, object> collections = new Dictionary<PlatformFilter, object>();
        private readonly HostFeatureManager featureManager;

        /// <summary>Initializes the manager of the feature manager.</summary>
        public HostPlatformObjectManager(HostFeatureManager featureManager)
        {
            this.featureManager = featureManager;
        }

        /// <inheritdoc/>
        public IPlatformNameServer PlatformNameServer { get; } = new HostPlatformNameServer();

        /// <inheritdoc/>
        public IAssignmentManager AssignmentManager { get; } = new HostAssignmentManager();

        /// <inheritdoc/>
        public IPlatformRegisterInfoServer PlatformRegisterInfoServer { get; } = new HostPlatformRegisterInfoServer();

        /// <inheritdoc/>
        public IDictionary SupportedPlatforms => featureManager.SupportedPlatforms;

        /// <inheritdoc/>
        public Predicate<IPlatformObject> IsAssignablePlatform { get; set; } = platform => true;

        /// <summary>Registers a platform object under its name.</summary>
        public void AddPlatformObject(IPlatformObject platform)
        {
            platforms[platform.PoName] = platform;
        }

        /// <summary>Registers the seeker object of a platform type under its name.</summary>
        public void AddSeeker(IPlatformObject seeker)
        {
            seekers[seeker.PoName] = seeker;
        }

        /// <inheritdoc/>
        public IPlatformObject GetPlatformObject(string name)
        {
            return name != null && platforms.TryGetValue(name, out IPlatformObject platform) ? platform : null;
        }

        /// <inheritdoc/>
        public IDictionary<string, IPlatformObject> GetPlatformObjects()
        {
            return new Dictionary<string, IPlatformObject>(platforms);
        }

        /// <summary>Gets the seekers (the objects of the seeker and the access point type: the host's access points to its hardware) or else the platforms, of the platform type (-1: any), by name.</summary>
        public IDictionary<string, IPlatformObject> GetPlatformObjectsByType(long objectType, long platformType)
        {
            bool seeker = objectType == SeekerObjectType || objectType == (long)PfmPlatformType.pfmPlatformTypeAccessPoint;
            return (seeker ? seekers : platforms).Where(p => platformType == -1 || (long)p.Value.ProvidedPlatformType == platformType).ToDictionary(p => p.Key, p => p.Value);
        }

        /// <inheritdoc/>
        public void RemovePlatformObject(IPlatformObject platformObject)
        {
            if (platformObject != null)
            {
                platforms.Remove(platformObject.PoName);
            }
        }

        /// <inheritdoc/>
        public IEnumerable<IPlatformObject> GetRegisteredPlatforms(Func<IPlatformObject, bool> predicate)
        {
            return platforms.Values.Where(predicate ?? (p => true)).ToList();
        }

        /// <inheritdoc/>
        public IEnumerable<IPlatformObject> GetPlatformObjects(PlatformObjectType type, Func<IPlatformObject, bool> predicate)
        {
            return GetRegisteredPlatforms(predicate);
        }

        /// <summary>Gives the seeker registered for the platform's type, or null.</summary>
        public IPlatformSeeker GetSeeker(IPlatformObject platform)
        {
            return seekers.Values.FirstOrDefault(s => s.ProvidedPlatformType == platform?.ProvidedPlatformType) as IPlatformSeeker;
        }

        /// <summary>Gives the automation collection of the platforms of the filter (the active ones: those of the active experiment), made on the first request and kept.</summary>
        public object GetPlatformObjects(PlatformFilter filter)
        {
            filter = filter == PlatformFilter.Active ? PlatformFilter.Experiment : filter;
            if (!collections.TryGetValue(filter, out object collection))
            {
                collections[filter] = collection = new torneTec.PlatformManagement.PlatformCollection(filter, featureManager);
            }
            return collection;
        }

        /// <inheritdoc/>
        public bool AddForgottenPlatformObject(IPlatformObject platform)
        {
            if (platform == null || platforms.ContainsKey(platform.PoName))
            {
                return false;
            }
            AddPlatformObject(platform);
            return true;
        }

        /// <inheritdoc/>
        public bool RemoveIfObsolete(string platformName)
        {
            IPlatformObject platform = GetPlatformObject(platformName);
            if (platform == null || IsAssignablePlatform(platform) == false)
            {
                return false;
            }
            return platforms.Remove(platformName);
        }

        /// <inheritdoc/>
        public void RemoveObsoletePlatformObjects()
        {
            foreach (string name in platforms.Keys.ToList())
            {
                RemoveIfObsolete(name);
            }
        }

        /// <inheritdoc/>
        public void RemoveDisconnectedPlatforms()
        {
            foreach (var entry in platforms.Where(p => !p.Value.PoActive).ToList())
            {
                platforms.Remove(entry.Key);
            }
        }

        /// <inheritdoc/>
        public bool DestroyPlatform(string platformName)
        {
            return platformName != null && platforms.Remove(platformName);
        }
    }

    /// <summary>The host's platform name server: names in use with their infos.</summary>
    public class HostPlatformNameServer : IPlatformNameServer
    {
        private readonly Dictionary<string, object> names = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <inheritdoc/>
        public IEnumerable<string> UsedPlatformNames => names.Keys.ToList();

        /// <inheritdoc/>
        public bool AddPlatformName(string name, object info)
        {
            if (string.IsNullOrEmpty(name) || names.ContainsKey(name))
            {
                return false;
            }
            names.Add(name, info);
            return true;
        }

        /// <inheritdoc/>
        public string CreatePlatformName(string suggestedName, object info, bool store)
        {
            string name = suggestedName;
            for (int number = 2; names.ContainsKey(name); number++)
            {
                name = suggestedName + "_" + number;
            }
            if (store)
            {
                names.Add(name, info);
            }
            return name;
        }

        /// <inheritdoc/>
        public string GetDefaultExperimentName(PfmPlatformType type) => type.ToString();

        /// <inheritdoc/>
        public string GetDefaultName(PfmPlatformType type) => type.ToString();

        /// <inheritdoc/>
        public object GetPlatformNameInfo(string name) => name != null && names.TryGetValue(name, out object info) ? info : null;

        /// <inheritdoc/>
        public IEnumerable<string> GetPlatformNames(object info) => names.Where(n => Equals(n.Value, info)).Select(n => n.Key).ToList();

        /// <inheritdoc/>
        public bool IsPlatformNameInUse(string name) => name != null && names.ContainsKey(name);

        /// <inheritdoc/>
        public void RemovePlatformNames(IEnumerable<string> platformNames)
        {
            if (platformNames == null)
            {
                names.Clear();
                return;
            }
            foreach (string name in platformNames.ToList())
            {
                names.Remove(name);
            }
        }

        /// <inheritdoc/>
        public bool SetPlatformNameInfo(string name, object info)
        {
            if (name == null || !names.ContainsKey(name))
            {
                return false;
            }
            names[name] = info;
            return true;
        }
    }

    /// <summary>The host's register information of the real platforms.</summary>
    public class HostPlatformRegisterInfoServer : IPlatformRegisterInfoServer, IPlatformRegisterInfoList
    {
        private readonly List<IPlatformRegisterInfo> infos = new List<IPlatformRegisterInfo>();

        /// <inheritdoc/>
        public IEnumerable<IPlatformRegisterInfo> RegisteredPlatforms => infos.ToList();

        /// <inheritdoc/>
        public IPlatformRegisterInfoList RecentHardware => this;

        /// <inheritdoc/>
        public bool ContainsRegisterInfo(IPlatformRegisterInfo registerInfo) => infos.Contains(registerInfo);

        /// <inheritdoc/>
        public void AddRegisterInfo(IPlatformRegisterInfo registerInfo)
        {
            if (registerInfo != null && !infos.Contains(registerInfo))
            {
                infos.Add(registerInfo);
            }
        }

        /// <inheritdoc/>
        public void AddRegisterInfo(IEnumerable<IPlatformRegisterInfo> registerInfos, bool notify)
        {
            foreach (IPlatformRegisterInfo info in registerInfos ?? Enumerable.Empty<IPlatformRegisterInfo>())
            {
                AddRegisterInfo(info);
            }
        }

        /// <inheritdoc/>
        public void RemoveRegisterInfo(IEnumerable<IPlatformRegisterInfo> registerInfos, bool notify)
        {
            foreach (IPlatformRegisterInfo info in (registerInfos ?? Enumerable.Empty<IPlatformRegisterInfo>()).ToList())
            {
                infos.Remove(info);
            }
        }

        /// <inheritdoc/>
        public IEnumerable<IPlatformRegisterInfo> GetItems(Func<IPlatformRegisterInfo, bool> filter, bool sorted)
        {
            var items = infos.Where(filter ?? (i => true));
            return (sorted ? items.OrderBy(i => i.Name, StringComparer.OrdinalIgnoreCase) : items).ToList();
        }
    }

    /// <summary>The host's assignment manager: reads the assignment of a platform from its configuration.</summary>
    public class HostAssignmentManager : IAssignmentManager
    {
        /// <summary>Reads the assignment values of the current section of the source.</summary>
        public IAssignmentInfo CreateAssignmentInfoFromSource(PfmPlatformType platformType, IDSSerializeExt source)
        {
            if (source == null)
            {
                return null;
            }
            string Read(string key)
            {
                return source.ReadData(ref key, out object value) == 0 ? value as string : null;
            }
            string serialNumber = Read("SerialNumber");
            return new torneTec.PlatformObjects.Devices.DeviceAssignment
            {
                Mode = string.IsNullOrEmpty(serialNumber) ? PfmAssignmentMode.PfmAssignmentModeBoard : PfmAssignmentMode.PfmAssignmentModeSerialNumber,
                NetClient = Read("NetClient"),
                BoardName = Read("BoardName"),
                PortAddress = int.TryParse(Read("PortAddress"), out int port) ? port : 0,
                SerialNumber = serialNumber,
                ProcessorName = Read("ProcessorName"),
            };
        }
    }
}
