/*
 * Forwards online-award refresh requests to the main window's online info display.
 */
using DataTable;

public class OnLineAwardUI
{
	public static void Init()
	{
	}

	public static void CheckShow()
	{
		RefreshMainHintWindow();
	}

	public static void RefreshMainHintWindow()
	{
		UI.RunActive("MainWindow", "ShowOnLineInfo", true);
	}
}
