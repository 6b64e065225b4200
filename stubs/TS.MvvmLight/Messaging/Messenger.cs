// Stand-in for TS.MvvmLight's messenger: MVVM Light's Messenger (Default, Register/Send/Unregister with tokens).
namespace TS.MvvmLight.Messaging
{
    public class Messenger : GalaSoft.MvvmLight.Messaging.Messenger
    {
    }
}
