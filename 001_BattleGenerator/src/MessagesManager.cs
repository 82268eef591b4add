/*
 * Static front for one on-screen message strip, an info dialog, a two-button choice dialog and a
 * reward panel. Every static call first makes sure an instance exists, loading the MessagesManager
 * prefab from Resources if needed, and then forwards to that instance. The message can be hidden
 * at once or after a delay, and showing a new message cancels any pending delayed hide. The choice
 * dialog reports the pressed button through a callback.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MessagesManager : MonoBehaviour
{
    public enum MessageSpot
    {
        Primary,
        Secondary,
    }

    /// <summary>
    /// Set by the newest instance's Awake and cleared in OnDestroy.
    /// </summary>
    private static MessagesManager _instance;

    [SerializeField]
    private RectTransform _message = null;
    [SerializeField]
    private Text _content = null;
    [SerializeField]
    private RectTransform _primarySpot = null;
    [SerializeField]
    private RectTransform _secondarySpot = null;

    [SerializeField]
    private RectTransform _dialog;
    [SerializeField]
    private Text _dialogTitle = null;
    [SerializeField]
    private Text _dialogContent = null;
    [SerializeField]
    private Text _dialogButtonText = null;
    [SerializeField]
    private Button _dialogOKButton = null;
    [SerializeField]
    private Button _dialogCancelButton = null;
    [SerializeField]
    private GameObject _btnsPanelClose = null;
    [SerializeField]
    private GameObject _btnsPanelChoose = null;

    [SerializeField]
    private InAppsCompletePanel _panelShowReward;

    private void Awake()
    {
        _instance = this;
    }

    private void OnDestroy()
    {
        _instance = null;
    }

    private static void SpawnInstance()
    {
        // The static callers use _instance right after this call, relying on the spawned copy's
        // Awake having assigned it during Instantiate.
        var prefab = Resources.Load("MessagesManager");
        Instantiate(prefab);
    }
    public static void ShowReward(Sprite sprite, string text, bool ad = false)
    {
        if (_instance == null)
        {
            SpawnInstance();
        }
        _instance._panelShowReward.gameObject.SetActive(true);
        _instance._panelShowReward.ShowInAppCard(sprite, text, ad);
    }
    public static void ShowMessage(string text)
    {
        if (_instance == null)
        {
            SpawnInstance();
        }

        _instance.ShowMessagePrivate(text);
    }

    public static void SetMessageSpot(MessageSpot messageSpot)
    {
        if (_instance == null)
        {
            SpawnInstance();
        }

        switch (messageSpot)
        {
            case MessageSpot.Primary:
                // worldPositionStays is false, so the message keeps its local layout under the new
                // spot.
                _instance._message.SetParent(_instance._primarySpot, false);
                break;
            case MessageSpot.Secondary:
                _instance._message.SetParent(_instance._secondarySpot, false);
                break;
            default:
                throw new ArgumentOutOfRangeException("messageSpot", messageSpot, null);
        }
    }

    public static void HideMessage(float delayInSeconds = 0)
    {
        if (_instance == null)
        {
            SpawnInstance();
        }

        // Delays under 0.01 seconds, zero included, hide the message at once, and longer ones
        // start a coroutine on the instance.
        if (delayInSeconds < 0.01f)
        {
            _instance._message.gameObject.SetActive(false);
        }
        else
        {
            _instance.StartCoroutine(_instance.HideMessageCoroutine(delayInSeconds));
        }
    }

    public static void ShowDialog(string title, string content)
    {
        // The single button gets its label from the localization key purchaseOkeyButton.
        ShowDialog(title, content, XLocalization.Get("purchaseOkeyButton"));
    }

    public static void ShowDialog(string title, string content, string buttonText)
    {
        if (_instance == null)
        {
            SpawnInstance();
        }

        _instance.ShowDialogPrivate(title, content, buttonText);
    }

    public static void ShowDialog(string title, string content, string buttonOKText, string buttonCancelText, Action<bool> callback)
    {
        if (_instance == null)
        {
            SpawnInstance();
        }

        _instance.ShowDialogPrivate(title, content, buttonOKText, buttonCancelText, callback);
    }

    public void CloseDialog()
    {
        _dialog.gameObject.SetActive(false);
    }

    private void ShowMessagePrivate(string text)
    {
        _content.text = text;
        _message.gameObject.SetActive(true);

        // Stopping coroutines after showing cancels a delayed hide left by an earlier HideMessage
        // call. For example, HideMessage(2) followed by ShowMessage one second later leaves the
        // new text visible.
        StopAllCoroutines();
    }

    private void ShowDialogPrivate(string title, string content, string buttonText)
    {
        _dialogTitle.text = title;
        _dialogContent.text = content;
        _dialogButtonText.text = buttonText;

        _dialog.gameObject.SetActive(true);

        _btnsPanelClose.SetActive(true);
        _btnsPanelChoose.SetActive(false);
    }

    private void ShowDialogPrivate(string title, string content, string buttonOKText, string buttonCancelText, Action<bool> callback)
    {
        // Reuses the single-button setup for title and content, then swaps to the choice panel.
        _instance.ShowDialogPrivate(title, content, buttonOKText);

        _btnsPanelClose.SetActive(false);
        _btnsPanelChoose.SetActive(true);

        _dialogCancelButton.GetComponentInChildren<Text>().text = buttonCancelText;
        _dialogOKButton.GetComponentInChildren<Text>().text = buttonOKText;

        // Old listeners are cleared so that a previous dialog's callback cannot fire. The new
        // handlers only invoke callback, with true for OK and false for Cancel, and do not hide
        // the dialog themselves.
        _dialogCancelButton.onClick.RemoveAllListeners();
        _dialogOKButton.onClick.RemoveAllListeners();
        _dialogCancelButton.onClick.AddListener(()=>
        {
            callback(false);
        });
        _dialogOKButton.onClick.AddListener(() =>
        {
            callback(true);
        });
    }

    private IEnumerator HideMessageCoroutine(float delayInSeconds)
    {
        yield return new WaitForSeconds(delayInSeconds);
        _message.gameObject.SetActive(false);
    }
}
