/*
 * Names scenes by build index; Map is the scene at build index 2.
 */
namespace NowhereProphet.Views
{
	public enum Scene
	{
		Map = 2
	}
}
