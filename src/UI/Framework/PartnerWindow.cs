// 伴随另一个窗口打开的窗口, 由 UI.ClosePartnerWindow 随之关闭
public class PartnerWindow : tWindow
{
    public tWindow mPartnerWindow = null;

    public void Open(object param, tWindow partner)
    {
        mPartnerWindow = partner;
        Open(param);
    }

    public override void Close()
    {
        base.Close();
        // The partner is cleared after the base close, so the closed window no longer matches its
        // old partner.
        mPartnerWindow = null;
    }
}
