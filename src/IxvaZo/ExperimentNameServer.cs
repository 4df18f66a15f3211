namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    using torneTec.Common.MessageHandler;
    using torneTec.InterfaceDefinitions.PlatformManagement;
    using torneTec.InterfaceDefinitions.PlatformManagement.Internal;

    /// <summary>
    /// Server object for ControlDesk platform names and configuration names.
    /// regarding the global mode flag for the managed platform and the IsInUse flag
    /// of the platform status API.
    /// </summary>
    public sealed class ExperimentNameServer : IPlatformIdServer, IPlatformNameServer, IInactivePlatformNameServer, IPlatformNameValidator, IDisposable
    {
        #region private fields

        /// <summary>
        /// Disposed flag.
        /// </summary>
        private bool isDisposed;

        /// <summary>
        /// The reference to the feature manager.
        /// </summary>
        private IFeatureManager featureManager;

        /// <summary>
        /// The reference to the platform provider for name availability checking
        /// regarding the display names.
        /// </summary>
        private IAddPlatformProviderInternal platformProvider;

        /// <summary>
        /// Displayed names of all currently active platforms.
        /// </summary>
        private Dictionary<string, object> activePlatformDisplayNames = new Dictionary<string, object>();

        /// <summary>
        /// Ids of all currently active platforms.
        /// </summary>
        private HashSet<string> platformIds = new HashSet<string>();

        /// <summary>
        /// Used for locking the access.
        /// </summary>
        private object syncRoot = new object();

        /// <summary>
        /// Displayed names of all currently inactive platform.
        /// </summary>
        private List<string> inactiveDisplayNames = new List<string>();

        #endregion

        #region public methods

        /// <summary>
        /// Initializes a new instance of the <see cref="ExperimentNameServer" /> class.
        /// </summary>
        /// <param name="featureManager">The feature manager.</param>
        public ExperimentNameServer(IFeatureManager featureManager)
        {
            this.featureManager = featureManager;

            if (this.featureManager != null)
            {
                // The provider stays null when the feature is missing or has a different type. In
                // that case every name is checked for clashes.
                this.platformProvider = this.featureManager.GetFeature("AddPlatform") as IAddPlatformProviderInternal;
            }
        }

        /// <summary>
        /// Creates a new name by suffixing the base name with a number.
        /// </summary>
        /// <param name="dic">known display names</param>
        /// <param name="baseName">The base name</param>
        /// <returns>new valid display name</returns>
        private string GetNewName(ref Dictionary<string, object> dic, string baseName)
        {
            string potentialName = null;
            // An empty or null base name yields null rather than a suffixed name.
            if (string.IsNullOrEmpty(baseName))
            {
                return potentialName;
            }

            // Suffixing starts at 2. For example, if "exp" and "exp_2" are taken, the result is
            // "exp_3". Names are compared with the case-insensitive ContainsKey, so "EXP_2" also
            // blocks "exp_2".
            for (int number = 2; number < int.MaxValue; number++)
            {
                potentialName = baseName + "_" + number;
                if (!this.ContainsKey(ref dic, potentialName))
                {
                    break;
                }
            }

            return potentialName;
        }

        /// <summary>
        /// Checks whether the name is already contained (case insensitive).
        /// </summary>
        /// <param name="dic">the dictionary containing the names</param>
        /// <param name="key">the name to check</param>
        /// <returns>Value indicating whether the name is contained</returns>
        private bool ContainsKey(ref Dictionary<string, object> dic, string key)
        {
            return this.ContainsKey(ref dic, key, true, false);
        }

        /// <summary>
        /// Checks whether the name is already contained.
        /// </summary>
        /// <param name="dic">the dictionary containing the names</param>
        /// <param name="key">the name to check</param>
        /// <param name="ignoreCase">flag whether to ignore case during the check</param>
        /// <param name="globalPlatform">flag whether the check is for the global platform
        /// where the check has to be done against all platforms including hidden ones</param>
        /// <returns>Value indicating whether the name is contained</returns>
        private bool ContainsKey(ref Dictionary<string, object> dic, string key, bool ignoreCase, bool globalPlatform)
        {
            bool contains = false;
            if (ignoreCase)
            {
                // Because && binds tighter than ||, inactive names only count as taken when
                // globalPlatform is true. Active names always count, compared case-insensitively
                // under the current culture.
                contains = dic.Keys.Any(x => x.Equals(key, StringComparison.CurrentCultureIgnoreCase)) ||
                    this.inactiveDisplayNames.Any(y => y.Equals(key, StringComparison.CurrentCultureIgnoreCase)) && globalPlatform;
            }
            else
            {
                contains = dic.ContainsKey(key);
            }

            return contains;
        }

        /// <summary>
        /// Stores a new name together with its specific info.
        /// </summary>
        /// <param name="name">String with the name to store.</param>
        /// <param name="info">Arbitrary object specific the name (e.g. the specific platform object)</param>
        /// <returns>
        /// true if the name could be stored; false if the name is already used.
        /// </returns>
        public bool AddPlatformName(string name, object info)
        {
            bool result = false;
            lock (this.syncRoot)
            {
                // The check ignores case, although the dictionary itself compares keys with exact
                // case. This keeps "Exp" from being added next to "exp".
                if (!string.IsNullOrEmpty(name) && !this.ContainsKey(ref this.activePlatformDisplayNames, name))
                {
                    result = true;
                    this.activePlatformDisplayNames.Add(name, info);
                }
            }

            return result;
        }

        /// <summary>
        /// Creates a new (unique) platform name.
        /// </summary>
        /// <param name="suggestedName">Arbitrary name (e.g. "experiment0")</param>
        /// <param name="info">
        /// Arbitrary object specific the name (e.g. the specific platform object).
        /// It may be used to carry additional, e.g. sequence and free-running name 
        /// together in one object.
        /// </param>
        /// <param name="store">Decides whether the name should really be stored in the managed set of names.</param>
        /// <returns>Valid platform name - not yet assigned.</returns>
        public string CreatePlatformName(string suggestedName, object info, bool store)
        {
            // taken the platform name setting of ControlDesk 3.x (i.e. the implicit wish
            // of always suffixing the name
            string result = suggestedName; // do not suffix the provided name => does not work for
            // the global platform; it may be specified already suffixed
            bool doCheck = true;
            lock (this.syncRoot)
            {
                if (this.platformProvider != null)
                {
                    // When the provider says no check is required, the suggested name is returned
                    // unchanged even if it is already in use.
                    doCheck = this.platformProvider.DisplayNameCheckIsRequired(result);
                }

                // Only a string info containing both "hidden" and "global" switches on the
                // stricter check that also counts inactive platform names. Any other info,
                // including non-string objects, uses the active names only.
                if (info != null && info is string && ((string)info).Contains("hidden") && ((string)info).Contains("global"))
                {
                    if (doCheck && this.ContainsKey(ref this.activePlatformDisplayNames, suggestedName, true, true))
                    {
                        result = this.GetNewName(ref this.activePlatformDisplayNames, suggestedName);
                    }
                }
                else
                {
                    if (doCheck && this.ContainsKey(ref this.activePlatformDisplayNames, suggestedName))
                    {
                        result = this.GetNewName(ref this.activePlatformDisplayNames, suggestedName);
                    }
                }

                // With store false, the name is only computed and not reserved, so a later call
                // can hand out the same name again. A name stored already (no check required)
                // keeps its entry and gets the new info.
                if (store)
                {
                    this.activePlatformDisplayNames[result] = info;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the default name for the given platform type (used for consistency checks).
        /// </summary>
        /// <param name="type">Platform type (identifying the base name)</param>
        /// <returns>Default name (no experiment specific suffix is attached)</returns>
        public string GetDefaultExperimentName(PfmPlatformType type)
        {
            if (this.featureManager != null)
            {
                // Without a feature manager, or when the platform access object is not an
                // IPlatformObjectManager2, the result is null.
                if (this.featureManager.GetPlatformObjectAccess() is IPlatformObjectManager2 platformObjMan)
                {
                    return platformObjMan.PlatformNameServer.GetDefaultExperimentName(type);
                }
            }

            return null;
        }

        /// <summary>
        ///     Returns the default name of the ControlDesk experiment for the given platform type to be displayed when the platform name server
        ///     name should be examined.
        /// </summary>
        /// <param name="type">Platform type (identifying the base name)</param>
        /// <returns>Default name (no experiment specific suffix is attached)</returns>
        public string GetDefaultDisplayExperimentName(PfmPlatformType type)
        {
            if (this.featureManager != null)
            {
                // GetDefaultExperimentName is used here as well, so the display name and the
                // experiment name are always equal.
                if (this.featureManager.GetPlatformObjectAccess() is IPlatformObjectManager2 platformObjMan)
                {
                    return platformObjMan.PlatformNameServer.GetDefaultExperimentName(type);
                }
            }

            return null;
        }

        /// <summary>
        /// Returns default suggested name for the given platform type (used for frontend validation).
        /// </summary>
        /// <param name="type">Platform type (identifying the base name)</param>
        /// <returns>Default suggested platform name e.g. experiment or free_run</returns>
        public string GetDefaultName(PfmPlatformType type)
        {
            if (this.featureManager != null)
            {
                if (this.featureManager.GetPlatformObjectAccess() is IPlatformObjectManager2 platformObjMan)
                {
                    return platformObjMan.PlatformNameServer.GetDefaultName(type);
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the info stored together with the given platform name.
        /// </summary>
        /// <param name="name">String with the name.</param>
        /// <returns>Object with the info stored together with the name; null if the name is not stored.</returns>
        public object GetPlatformNameInfo(string name)
        {
            if (this.activePlatformDisplayNames.TryGetValue(name, out object info))
            {
                return info;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns all platform names from server regarding the given common info.
        /// </summary>
        /// <param name="info">Arbitrary object specific the name (e.g. the specific platform object).</param>
        /// <returns>
        /// IEnumerable of strings with the platform names; empty list in failure case.
        /// </returns>
        public IEnumerable<string> GetPlatformNames(object info)
        {
            List<string> result = new List<string>();

            if (info != null)
            {
                foreach (string key in this.activePlatformDisplayNames.Keys)
                {
                    // Info is read as a comma-separated list. A name matches when one entry equals
                    // the requested info exactly, with no trimming and with case respected. For
                    // example, the info "seqA,svc1" matches the request "svc1" but not " svc1".
                    if (this.activePlatformDisplayNames[key] is string commaseparated && !string.IsNullOrEmpty(commaseparated))
                    {
                        List<string> stringList = new List<string>(commaseparated.Split(','));
                        // When info is not a string, the "as" cast gives null. Split never
                        // produces null entries, so nothing matches and the result is empty.
                        if (stringList.Contains(info as string))
                        {
                            result.Add(key);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Queries the usage of the specified platform name.
        /// </summary>
        /// <param name="name">String with the name to check.</param>
        /// <returns>Value indicating whether the name to query is already in use or not.</returns>
        public bool IsPlatformNameInUse(string name)
        {
            bool doCheck = true;
            if (this.platformProvider != null)
            {
                doCheck = this.platformProvider.DisplayNameCheckIsRequired(name);
            }

            // A name for which the provider requires no check is never reported as in use.
            return doCheck && this.ContainsKey(ref this.activePlatformDisplayNames, name);
        }

        /// <summary>
        /// Removes the platform names from the server.
        /// </summary>
        /// <param name="names">Platform names to be removed.</param>
        public void RemovePlatformNames(IEnumerable<string> names)
        {
            lock (this.syncRoot)
            {
                // A null argument clears all active names instead of removing none.
                if (names == null)
                {
                    this.activePlatformDisplayNames.Clear();
                    return;
                }

                foreach (string name in names)
                {
                    // A null entry makes Remove throw ArgumentNullException. The exception is
                    // traced and the remaining names are still removed.
                    try
                    {
                        this.activePlatformDisplayNames.Remove(name);
                    }
                    catch (ArgumentNullException ae)
                    {
                        Trace.WriteLine(ae.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the info part for the platform name to the name server (name must exist).
        /// </summary>
        /// <param name="name">Platform name</param>
        /// <param name="info">Info e.g. sequence name or service or both</param>
        /// <returns>Boolean indicating if the info setting was successful.</returns>
        public bool SetPlatformNameInfo(string name, object info)
        {
            try
            {
                this.activePlatformDisplayNames[name] = info;
            }
            catch (KeyNotFoundException ke)
            {
                Trace.WriteLine(ke.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the collection of platform names managed by this instance.
        /// </summary>
        public IEnumerable<string> UsedPlatformNames
        {
            // This returns a snapshot copy, so callers can enumerate it while names are being
            // added or removed.
            get { return new List<string>(from x in this.activePlatformDisplayNames.Keys select x); }
        }

        /// <summary>
        /// Creates temporary platform name based on base name and a predicate.
        /// </summary>
        /// <param name="baseName">Base name to pass into server.</param>
        /// <param name="nameCheckerFunctor">Functor to check for new valid name.</param>
        /// <returns>Temporary restricted platform name like "RestrictedCopy_XYZ"</returns>
        public string CreateTemporaryPlatformName(string baseName, Predicate<string> nameCheckerFunctor)
        {
            string result = null;

            if (nameCheckerFunctor != null)
            {
                // At most 200 candidates are tried. Since the local dictionary starts empty and
                // each rejected candidate is added to it, these are baseName_2 up to baseName_201.
                // If none is accepted, the result is null.
                int numRetries = 200;
                // This uses a fresh local dictionary instead of the active names, so temporary
                // names are judged only by the caller's predicate and are never stored on the
                // server.
                Dictionary<string, object> tempFolderNames = new Dictionary<string, object>();
                do
                {
                    string potName = this.GetNewName(ref tempFolderNames, baseName);
                    if (nameCheckerFunctor(potName))
                    {
                        result = potName;
                        break;
                    }

                    // Recording the rejected candidate makes the next GetNewName call move on to
                    // the next number.
                    tempFolderNames.Add(potName, null);

                    numRetries--;
                }
                while (numRetries > 0);
            }

            return result;
        }

        #region IDisposable implementation

        /// <summary>
        /// Dispose method to clean up all managed/unmanaged resources.
        /// </summary>
        /// <param name="disposing">If disposing equals true,
        /// the method has been called directly or indirectly
        /// by user's code. Managed and unmanaged resources
        /// can be disposed. If disposing equals false,
        /// the method has been called by the runtime from
        /// inside the finalizer and you should not reference
        /// other object. Only unmanaged resources can be disposed.</param>
        private void Dispose(bool disposing)
        {
            if (!this.isDisposed)
            {
                // The flag is set first, so any later Dispose call does nothing.
                this.isDisposed = true;
                if (disposing)
                {
                    // dispose managed objects
                    this.activePlatformDisplayNames.Clear();
                    this.platformIds.Clear();
                    this.featureManager = null;
                }
            }
        }

        /// <summary>
        /// Releases all resources used by this object.
        /// </summary>
        /// <filterpriority>2</filterpriority>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
        #endregion

        #region IPlatformIdServer implementation

        /// <summary>
        /// Has to be implemented in order to generate unique Ids for each platform instance.
        /// Used to identify the same platform (instance) when starting/stopping.
        /// </summary>
        /// <returns>
        /// A string containing the new Id.
        /// </returns>
        public string CreatePlatformId()
        {
            bool result = false;
            string id = string.Empty;

            // Retrying until the set accepts the id guarantees that the returned GUID is not
            // already registered, including ids added explicitly through AddPlatformId.
            do
            {
                id = Guid.NewGuid().ToString();
                result = this.platformIds.Add(id);
            }
            while (!result);

            return id;
        }

        /// <summary>
        /// Removes the platform ids from the server.
        /// </summary>
        /// <param name="ids">Platform ids to remove.</param>
        public void RemovePlatformIds(IEnumerable<string> ids)
        {
            if (ids != null)
            {
                foreach (var id in ids)
                {
                    this.platformIds.Remove(id);
                }
            }
        }

        /// <summary>
        /// Clears all platform ids in the server.
        /// </summary>
        public void ClearPlatformIds()
        {
            this.platformIds.Clear();
        }

        /// <summary>
        /// Explicitly adds an id to the server.
        /// </summary>
        /// <param name="id">The id to add to the server.</param>
        /// <returns>Result of operation. If false, the id already exists.</returns>
        public bool AddPlatformId(string id)
        {
            return this.platformIds.Add(id);
        }

        #endregion

        #region IInactivePlatformNameServer

        /// <summary>
        /// Adds the platform names.
        /// </summary>
        /// <param name="names">The names.</param>
        bool IInactivePlatformNameServer.AddPlatformNames(IEnumerable<string> names)
        {
            // Duplicates are kept. Because List.Remove deletes only the first occurrence, a name
            // added twice needs two removals.
            this.inactiveDisplayNames.AddRange(names);
            return true;
        }

        /// <summary>
        /// Clears all.
        /// </summary>
        void IInactivePlatformNameServer.ClearAll()
        {
            this.inactiveDisplayNames.Clear();
        }

        /// <summary>
        /// Gets the platform names.
        /// </summary>
        /// <returns>list of platform names (cannot be null, could be empty)</returns>
        IEnumerable<string> IInactivePlatformNameServer.GetPlatformNames()
        {
            // This returns the live list rather than a copy, so callers see later additions and
            // removals.
            return this.inactiveDisplayNames;
        }

        /// <summary>
        /// Removes the platform names.
        /// </summary>
        /// <param name="names">The names to remove.</param>
        void IInactivePlatformNameServer.RemovePlatformNames(IEnumerable<string> names)
        {
            if (names != null)
            {
                names.ToList().ForEach((name) =>
                {
                    this.inactiveDisplayNames.Remove(name);
                });
            }
        }

        #endregion

        /// <summary>
        /// Checks passed name for validity.
        /// </summary>
        /// <param name="name">Name to check for validity</param>
        /// <returns>1st item is boolean, indicating whether name is valid or not; 2nd item is message only in NOK case</returns>
        public (bool, BaseMessage) IsPlatformNameValid(string name)
        {
            var nameValid = true;
            BaseMessage errorMessage = null;
            // The reserved word is matched case-insensitively using the current culture's
            // lowercasing. For example, "Calculated" is rejected as well.
            if (name.ToLower() == "calculated")
            {
                errorMessage = new Messages.IDS_INVALID_PLATFORM_NAME(name);
                nameValid = false;
            }

            return (nameValid, errorMessage);
        }
    }
}
