// Stand-in for Command in the Lync client's Microsoft.Lync.Utilities library, which cannot
// be had: only the attached property CommandParameter, which PollUI.xaml sets to each
// radio button's Choice and PollUI.RadioButton_Click reads back.
using System.Windows;

namespace Microsoft.Lync.Internal.Utilities.Commands
{
    public static class Command
    {
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.RegisterAttached("CommandParameter", typeof(object), typeof(Command), new PropertyMetadata(null));

        public static object GetCommandParameter(DependencyObject obj)
        {
            return obj.GetValue(CommandParameterProperty);
        }

        public static void SetCommandParameter(DependencyObject obj, object value)
        {
            obj.SetValue(CommandParameterProperty, value);
        }
    }
}
