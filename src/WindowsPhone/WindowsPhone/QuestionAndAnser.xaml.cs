/*
 * Code-behind of a phone page that only loads its XAML-defined content.
 */
using Microsoft.Phone.Controls;

namespace sdkMapControlWP8CS
{
    public partial class QuestionAndAnser : PhoneApplicationPage
    {
        public QuestionAndAnser()
        {
            InitializeComponent();
        }
    }
}
