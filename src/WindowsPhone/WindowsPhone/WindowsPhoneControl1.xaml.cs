/*
 * Code-behind of a user control that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace sdkMapControlWP8CS
{
    public partial class WindowsPhoneControl1 : UserControl
    {
        public WindowsPhoneControl1()
        {
            InitializeComponent();
        }
    }
}
