// Stands in for the Quick SDK (namespace quicksdk): it answers through the QuickListener that registered with it.
namespace quicksdk
{
    public class QuickSDK
    {
        static readonly QuickSDK msInstance = new QuickSDK();

        QuickListener mListener;

        public static QuickSDK getInstance()
        {
            return msInstance;
        }

        public void setListener(QuickListener listener)
        {
            mListener = listener;
        }

        public void login()
        {
            mListener.onLoginSuccess();
        }

        public void logout()
        {
            mListener.onLogoutSuccess();
        }

        // no distribution channel behind the stand-in
        public int channelType()
        {
            return 0;
        }
    }
}
