/*
 * Renders one item cell: an icon when an item is present, a placeholder when it is empty, and a
 * count only for amounts above one. Each Initialize overload stores an item and an amount, then
 * InitializeInternal applies them to the UI, so the cell shows whatever the last call set. Button
 * clicks are raised again as OnButtonClick with this cell as the argument. The pointer enter and
 * exit handlers have empty bodies.
 */
using SYVILIO.Meta;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SYVILIO.PartyConfiguration
{
    public class PartyConfigurationItemSlot : MonoBehaviour,
        IPointerEnterHandler,
        IPointerExitHandler
    {
        [SerializeField] Image itemImage;
        [SerializeField] Image placeholderImage;
        [SerializeField] TextMeshProUGUI amountText;
        [SerializeField] Button button;

        private Item _item;
        private int _itemAmount;
        public UnityEngine.Events.UnityAction<PartyConfigurationItemSlot> OnButtonClick;

        public Item item => _item;

        void OnValidate()
        {
            AutofillComponentExtension.Autofill(this, ref itemImage, true, AutofillMode.LookInChildren);
            AutofillComponentExtension.Autofill(this, ref placeholderImage, true, AutofillMode.LookInChildren);
            AutofillComponentExtension.Autofill(this, ref amountText, true, AutofillMode.LookInChildren);
            AutofillComponentExtension.Autofill(this, ref button, true, AutofillMode.LookInChildren);
        }

        private void Start()
        {
            // Clears listeners added from code before attaching the handler, so
            // OnButtonClickInternal is attached once.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(OnButtonClickInternal);
        }

        private void OnButtonClickInternal()
        {
            OnButtonClick?.Invoke(this);
        }

        public void InitializeEmpty()
        {
            _item = null;
            _itemAmount = 0;
            InitializeInternal();
        }

        public void Initialize(ItemStack stack)
        {
            Logger.LogVerbose($"Initialize {this} with item stack {stack.itemId}x{stack.itemCount}", this);
            _item = GetItem(stack.itemId);
            _itemAmount = stack.itemCount;
            InitializeInternal();
        }

        public void Initialize(ItemId itemId)
        {
            Logger.LogVerbose($"Initialize {this} with item {itemId}", this);
            _item = GetItem(itemId);
            // A single equipped item uses amount 1, which keeps the amount text hidden.
            _itemAmount = 1;
            InitializeInternal();
        }

        private Item GetItem(ItemId itemId)
        {
            // Invalid ids map to null without a database lookup, and a null item gives the cell
            // its empty look.
            return itemId.IsValid() ? SYVILIODatabase.GetItem(itemId) : null;
        }

        private void InitializeInternal()
        {
            // Text shows only for two or more items, so amounts 0 and 1 hide it. Example: a stack
            // of 5 enables the text and writes 5.
            amountText.enabled = _itemAmount > 1;
            if (amountText.enabled)
            {
                amountText.text = _itemAmount.ToString();
            }

            // Both images are optional; a missing reference is skipped instead of throwing.
            if (placeholderImage != null)
            {
                placeholderImage.enabled = _item is null;
            }

            if (itemImage != null)
            {
                itemImage.enabled = _item is not null;
                if (itemImage.enabled)
                {
                    itemImage.sprite = item.icon;
                }
            }
        }

        #region Button Callbacks

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            
        }

        #endregion
    }
}
