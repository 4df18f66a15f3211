using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;

namespace torneTec.PlatformManagement.ControlLibrary.Controllers
{
    /// <summary>
    /// The controller of the add-platform wizard page: it fills the page's model when initialized.
    /// </summary>
    public class AddPlatformController3 : IControllerBase
    {
        private readonly AddPlatformModel model = new AddPlatformModel();

        /// <summary>Gets the model of the page (an AddPlatformModel).</summary>
        public object Model => model;

        /// <summary>Gets or sets the feature manager the controller uses.</summary>
        public IFeatureManager FeatureManager { get; set; }

        /// <summary>Fills the model's entries through the getters the add-platform provider handed in.</summary>
        public void Initialize()
        {
            model.Load(FeatureManager);
        }
    }

    /// <summary>
    /// The model of the add-platform wizard page: the platform types to create a new instance of and
    /// the detected unassigned devices, one of them selected; the chosen platform once applied.
    /// </summary>
    public class AddPlatformModel : IAddPlatformModel2Internal
    {
        private readonly List<object> entries = new List<object>();
        private Func<int> preSelectedPlatformGetter;
        private Func<int, ICollection> supportedPlatformsGetter;
        private Func<int, PfmPlatformType, ICollection<IPlatformObject>> unassignedPlatformsGetter;
        private IAddPlatformProviderInternal addPlatform;

        /// <summary>Sets the getter of the preselected platform type.</summary>
        public Func<int> PreSelectedPlatformGetter { set => preSelectedPlatformGetter = value; }

        /// <summary>Sets the getter of the supported platforms: entries {type, name, description}.</summary>
        public Func<int, ICollection> SupportedPlatformsGetter { set => supportedPlatformsGetter = value; }

        /// <summary>Sets the getter of the unassigned platforms of a type.</summary>
        public Func<int, PfmPlatformType, ICollection<IPlatformObject>> UnassignedPlatformsGetter { set => unassignedPlatformsGetter = value; }

        /// <summary>Gets or sets the purpose the wizard is shown for.</summary>
        public int Purpose { get; set; }

        /// <summary>Gets the texts of the entries: a platform type or a detected device.</summary>
        public List<string> Texts { get; } = new List<string>();

        /// <summary>Gets or sets the index of the selected entry (-1: none).</summary>
        public int SelectedIndex { get; set; } = -1;

        /// <summary>Gets the platform chosen on the page, once applied; null before and after a cancel.</summary>
        public IPlatformObject SelectedPlatform { get; private set; }

        /// <summary>Fills the entries: each supported type, then the unassigned devices of each type; preselects the last chosen type.</summary>
        public void Load(IFeatureManager featureManager)
        {
            addPlatform = featureManager?.GetFeature("AddPlatform") as IAddPlatformProviderInternal;
            entries.Clear();
            Texts.Clear();
            var types = (supportedPlatformsGetter?.Invoke(Purpose) ?? new object[0]).Cast<object[]>().ToList();
            foreach (object[] type in types)
            {
                entries.Add((PfmPlatformType)(int)type[0]);
                Texts.Add((PfmPlatformType)(int)type[0] + ": " + type[1]);
            }
            foreach (object[] type in types)
            {
                foreach (IPlatformObject device in unassignedPlatformsGetter?.Invoke(Purpose, (PfmPlatformType)(int)type[0]) ?? new IPlatformObject[0])
                {
                    entries.Add(device);
                    Texts.Add("Detected " + device.PoDisplayName + " (" + device.ProvidedPlatformType + ")");
                }
            }
            int preselected = preSelectedPlatformGetter?.Invoke() ?? 0;
            SelectedIndex = entries.FindIndex(x => x is PfmPlatformType type && (int)type == preselected);
        }

        /// <summary>
        /// Makes the chosen platform: a new experiment instance of a chosen type, or the chosen
        /// detected device under a name not in use yet.
        /// </summary>
        public void Apply()
        {
            if (addPlatform == null || SelectedIndex < 0 || SelectedIndex >= entries.Count)
            {
                return;
            }
            if (entries[SelectedIndex] is PfmPlatformType type)
            {
                SelectedPlatform = addPlatform.CreateExperimentPlatform(type);
                return;
            }
            var device = (IPlatformObject)entries[SelectedIndex];
            device.PoExperimentName = device.PoDisplayName = addPlatform.PlatformNameServer.CreatePlatformName(device.PoDisplayName, "experiment", true);
            SelectedPlatform = device;
        }
    }
}
