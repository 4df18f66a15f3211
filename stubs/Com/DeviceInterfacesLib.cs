// Stand-in for the host's device interface library (DeviceInterfacesLib): what devices implement,
// and the device property container the host creates.
using System.Collections.Generic;

namespace torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib
{
    /// <summary>A device of the host.</summary>
    public interface _Device
    {
        /// <summary>Gets the id of the device.</summary>
        int DeviceId { get; }

        /// <summary>Gets the name of the device.</summary>
        string DeviceName { get; }

        /// <summary>Gets the variable description of the device.</summary>
        object VariableDescription { get; }

        /// <summary>Sets the variable description of the device within a sequence context.</summary>
        void PutVariableDescription(object variableDescription, object context);

        /// <summary>Updates the rasters from a variable description.</summary>
        void UpdateRasters(object variableDescription);

        /// <summary>Executes a device command.</summary>
        void ExecuteCommand(int command, ref object instance, ref object result, ref object param1, ref object param2);
    }

    /// <summary>The states of a device and its global state notifications.</summary>
    public interface IDeviceState
    {
        /// <summary>Reads a state.</summary>
        void GetState(int stateIndex, out object state);

        /// <summary>Before a global state change.</summary>
        void PreNotifyGlobalState(int stateId, int newValue, int oldValue, object param1, object param2, object param3);

        /// <summary>During a global state change.</summary>
        void NotifyGlobalState(int stateId, int newValue, int oldValue, object param1, object param2, object param3);

        /// <summary>After a global state change.</summary>
        void PostNotifyGlobalState(int stateId, int newValue, int oldValue, object param1, object param2, object param3);

        /// <summary>Performs a global notification; non-zero means failure.</summary>
        int PerformGlobalNotification(int globalState, object param1, object param2, object param3);
    }

    /// <summary>The property container of a device that is filled while a device is read.</summary>
    public interface IDevicePropertiesInternal : IDeviceProperties2
    {
        /// <summary>Adds a property.</summary>
        void AddProperty(string name, object value);

        /// <summary>Sets a property, adding it when missing.</summary>
        void SetProperty(string name, object value);

        /// <summary>Writes the device with its properties as a new Device section in the stream's DeviceFactory section; 0 on success.</summary>
        int SerializeDeviceStream(string deviceName, int deviceType, torneTec.Common.Serialization.IDSSerialize stream, int flags);
    }

    /// <summary>The host's device property container: keeps the properties in memory.</summary>
    public class DevicePropertiesImplClass : IDevicePropertiesInternal
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        /// <summary>Gets the names of the properties.</summary>
        public IEnumerable<string> Names => properties.Keys;

        /// <inheritdoc/>
        public void AddProperty(string name, object value)
        {
            properties.Add(name, value);
        }

        /// <inheritdoc/>
        public void SetProperty(string name, object value)
        {
            properties[name] = value;
        }

        /// <inheritdoc/>
        public void GetProperty(string name, out object value)
        {
            properties.TryGetValue(name, out value);
        }

        /// <inheritdoc/>
        public int IsProperty(string name)
        {
            return properties.ContainsKey(name) ? 1 : 0;
        }

        /// <inheritdoc/>
        public int SerializeDeviceStream(string deviceName, int deviceType, torneTec.Common.Serialization.IDSSerialize stream, int flags)
        {
            if (stream == null || string.IsNullOrEmpty(deviceName))
            {
                return 1;
            }
            string factory = "DeviceFactory";
            int result = stream.OpenSection(ref factory);
            if (result != 0 || (result = stream.NewSection("Device")) != 0)
            {
                return result;
            }
            result = stream.WriteData("DeviceName", deviceName);
            if (result == 0)
            {
                result = stream.WriteData("DeviceType", deviceType);
            }
            foreach (KeyValuePair<string, object> property in properties)
            {
                if (result != 0)
                {
                    break;
                }
                if (property.Key != "DeviceName" && property.Key != "DeviceType")
                {
                    result = stream.WriteData(property.Key, property.Value);
                }
            }
            int closed = stream.CloseSection() | stream.CloseSection();
            return result != 0 ? result : closed;
        }
    }
}
