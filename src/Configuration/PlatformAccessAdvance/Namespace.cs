// Namespace the files import (alias in DeviceCoordinatorProvider.CalibrationStopAndMeasurementSteps.cs) that holds no type they need.
namespace torneTec.PlatformManagement.Configuration.PlatformAccessAdvance
{
}
