// Stand-in for Sirenix.OdinInspector IValueDropdownItem and ValueDropdownItem (Odin Inspector): the items of an inspector dropdown, written from the game's callers.
namespace Sirenix.OdinInspector
{
    public interface IValueDropdownItem
    {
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

        public object GetValue()
        {
            return Value;
        }
    }
}
