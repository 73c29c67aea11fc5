using UnityEngine;

public class GameMain : MonoBehaviour {

    static private string sdkMessage = "SDK:";
    static int msCount = 0;
    void Start()
    {


    }
	 
	 /// <summary>
	 /// Draws sdkMessage on every GUI pass in red 40-point text at the top-left.
	 /// </summary>
	 void OnGUI () {


		 GUIStyle testStyle = new GUIStyle(); 
		 testStyle.normal.background = null;    //这是设置背景填充的
         testStyle.normal.textColor = new Color(1.0f, 0, 0);   //设置字体颜色的
		 testStyle.fontSize = 40; 
         GUI.Label(new Rect(0f, 0f, 60, 10), sdkMessage, testStyle);
	 }
    static public void setSdkMessage(string msg)
    {
        Show(msg);
    }
    static public void Show(string msg)
    {
        // Messages are ignored unless CommonParam.LogToFile is true.
        if (CommonParam.LogToFile != true)
        {
            return;
        }
        // Every 11th call replaces the text with msg and resets the count, so at most eleven lines
        // show.
        if (++msCount > 10)
        {
            sdkMessage = msg;
            msCount = 0;
        }
        else
        {
            sdkMessage += "\n" + msg;
        }
    }
}
