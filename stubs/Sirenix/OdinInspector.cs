// Stand-in for Sirenix.OdinInspector IValueDropdownItem and ValueDropdownItem (Odin Inspector): the items of an inspector dropdown, written from the game's callers.
namespace Sirenix.OdinInspector
{
    public interface IValueDropdownItem
    {
        string GetText();

        object GetValue();
    }

    public struct ValueDropdownItem : IValueDropdownItem
    {
        public string Text;
        public object Value;

        public ValueDropdownItem(string text, object value)
        {
            Text = text;
            Value = value;
        }

        public string GetText()
        {
            return Text;
        }

        public object GetValue()
        {
            return Value;
        }
    }
}
