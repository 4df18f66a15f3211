// The wizard pages library namespace that ProgressBarHelper.cs imports; it holds no type of its own.
namespace torneTec.PlatformManagement.WizardPagesLib
{
}
