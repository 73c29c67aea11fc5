// index of StringList
public enum eButtonName
{
	eReceive = 10101,
	eGo
}
