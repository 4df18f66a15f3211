// The wizard pages library namespace that ProgressBarHelper.cs imports; it holds no type of its own yet.
namespace torneTec.PlatformManagement.WizardPagesLib
{
}
