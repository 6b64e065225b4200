// Stand-in for the outside control library TS.ControlLibV2: a password input (WPF's PasswordBox is sealed, so it is hosted).
namespace TS.ControlLibV2.Controls
{
    public class PasswordBox : System.Windows.Controls.ContentControl
    {
        private readonly System.Windows.Controls.PasswordBox _box = new System.Windows.Controls.PasswordBox();

        public PasswordBox()
        {
            Content = _box;
        }

        public string Password
        {
            get { return _box.Password; }
            set { _box.Password = value; }
        }
    }
}
