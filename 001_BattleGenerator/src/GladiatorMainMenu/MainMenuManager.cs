/*
 * Runs the main menu as a stack of window prefabs shown one at a time in a container. Opening a
 * window instantiates it, pushes its prefab and shows the back button in place of the settings
 * button. Going back pops the stack or returns to the default window. The stack is static, so when
 * the menu is created again, Start reopens the window that was on top. Escape on the default
 * window asks whether to quit, unless an in-app window is open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace GladiatorMainMenu
{
    public class MainMenuManager : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _defaultWindow;
        [SerializeField]
        private RectTransform _containerForWindow;
        [SerializeField]
        private GameObject _backButton;
        [SerializeField]
        private GameObject _settingButton;
        [SerializeField]
        private Text _titleText;
        private RectTransform _activeWindow;

        /// <summary>
        /// The top entry is always the prefab of the window now shown; the default window is never
        /// pushed.
        /// </summary>
        private static Stack<RectTransform> _windowPrefubsStack = new Stack<RectTransform>();
        private static MainMenuManager _inst;

        public static Stack<RectTransform> WindowPrefubsStack
        {
            get
            {
                return _windowPrefubsStack;
            }
        }

        public static MainMenuManager Inst
        {
            get
            {
                return _inst;
            }
        }


        // Use this for initialization
        void Awake()
        {
            _inst = this;
            _backButton.GetComponent<Button>().onClick.AddListener(ShowPrevWindow);
        }

        private void Start()
        {
            // The top prefab is popped here because ShowWindow pushes it straight back, which
            // keeps the stack at the same depth.
            if (_windowPrefubsStack.Count > 0)
            {
                ShowWindow(_windowPrefubsStack.Pop());
            }
            else
            {
                ShowWindow(null);
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // A hidden back button means the default window is showing, so Escape offers to
                // quit the app.
                if (!_backButton.activeSelf && InAppsManager.Instance == null)
                {
                    MessagesManager.ShowDialog(XLocalization.Get("confirmExitTitle"), XLocalization.Get("confirmExitText"), XLocalization.Get("confirm"), XLocalization.Get("cancel"),
                        (bool agreed) => { if (agreed) Application.Quit(); });
                }
            }
        }

        /// <summary>
        /// With fewer than two entries there is no earlier window, so the menu goes back to the
        /// default. Otherwise the current prefab is popped and the one below is shown, staying on
        /// the stack as the new top.
        /// </summary>
        void ShowPrevWindow()
        {
            if (_windowPrefubsStack.Count < 2)
            {
                PlacePrefabToWindowContainer(_defaultWindow);
                _windowPrefubsStack.Clear();
                _backButton.SetActive(false);
                _settingButton.SetActive(true);
                return;
            }

            _windowPrefubsStack.Pop();
            PlacePrefabToWindowContainer(_windowPrefubsStack.Peek());
            if (_windowPrefubsStack.Count == 0)
            {
                _windowPrefubsStack.Clear();
                _backButton.SetActive(false);
                _settingButton.SetActive(true);
            }
        }

        /// <summary>
        /// A null prefab resets to the default window and empties the history.
        /// </summary>
        public void ShowWindow(RectTransform prefub)
        {
            if (prefub == null)
            {
                PlacePrefabToWindowContainer(_defaultWindow);
                _windowPrefubsStack.Clear();
                _backButton.SetActive(false);
                _settingButton.SetActive(true);
                return;
            }
            PlacePrefabToWindowContainer(prefub);
            _windowPrefubsStack.Push(prefub);
            _backButton.SetActive(true);
            _settingButton.SetActive(false);
        }

        /// <summary>
        /// Only one window instance exists at a time: the previous one is destroyed before the new
        /// one is made. The title is localized using the prefab's name as the key.
        /// </summary>
        private void PlacePrefabToWindowContainer(RectTransform prefub)
        {
            if (_activeWindow != null)
            {
                Destroy(_activeWindow.gameObject);
            }
            _activeWindow = Instantiate(prefub, _containerForWindow, false);
            if (_titleText != null)
            {
                _titleText.text = XLocalization.Get(prefub.name);
            }
        }
    }
}
