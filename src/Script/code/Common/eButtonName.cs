// index of StringList
public enum eButtonName
{
	eReceive = 14101,
	eGo
}
