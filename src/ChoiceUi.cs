/*
 * Drives one option slot, shown either as a clickable text choice or as a text input field.
 * SetAsChoice or SetAsInput stores a callback and an index, and a button click or an input submit
 * then reports back through the matching callback. Awake hides both children, and Start attaches
 * the listeners, so one of the Set calls must show the right one.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChoiceUi : MonoBehaviour
{
    private TextMeshProUGUI _text;
    private Button _button;
    private TMP_InputField _inputField;

    /// <summary>
    /// Stays at -1 until a Set call assigns the index that the callbacks pass back.
    /// </summary>
    private int _choiceIndex = -1;

    public CanvasGroup canvasGroup;
    public RectTransform rectTransform;
    
    private Action<int> _onClick;
    private Action _onContinue;
    private Action<string,string,int> _onInputConfirm;
    private string _variableName;

    private void Awake()
    {
        _text = GetComponentInChildren<TextMeshProUGUI>(true);
        _inputField= GetComponentInChildren<TMP_InputField>(true);
        _button = GetComponent<Button>();
        canvasGroup = GetComponent<CanvasGroup>();
        rectTransform = transform as RectTransform;

        _text.gameObject.SetActive(false);
        _inputField.gameObject.SetActive(false);
    }

    void Start()
    {
        _button.onClick.AddListener(OnClick);
        _inputField.onSubmit.AddListener(OnSubmit);
    }

    public void SetAsChoice(string text, Action<int> action, int choiceIndex)
    {
        _text.gameObject.SetActive(true);
        _inputField.gameObject.SetActive(false);
        _button.enabled = true;
        _text.text = text;
        // Any callback stored by an earlier SetAsInput is kept, but it cannot fire while the input
        // field is inactive.
        _onClick = action;
        _choiceIndex = choiceIndex;
    }
    
    public void SetAsInput(Action<string, string, int> action, string variableName, int index)
    {
        // Clears text left over from an earlier use of this slot.
        _inputField.text = string.Empty;
        _text.gameObject.SetActive(false);
        _inputField.gameObject.SetActive(true);
        // The button serves plain choices only.
        _button.enabled = false;
        _onInputConfirm = action;
        _choiceIndex = index;
        _variableName = variableName;
    }

    private void OnClick()
    {
        _onClick?.Invoke(_choiceIndex);
    }

    private void OnSubmit(string text)
    {
        // Passes the typed text together with the variable name and index saved by SetAsInput.
        _onInputConfirm?.Invoke(text, _variableName, _choiceIndex);
    }
}
