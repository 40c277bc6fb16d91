/*
 * Kind of self-extracting program: console or Windows Forms application.
 */
namespace Ionic.Zip
{
	public enum SelfExtractorFlavor
	{
		ConsoleApplication,
		WinFormsApplication
	}
}
