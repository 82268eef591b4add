/*
 * Makes this button open its assigned window prefab through the menu manager, which adds it to the
 * window history.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GladiatorMainMenu
{
    public class ShowMenuWindowBtn : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _windowPrefub;

        // Use this for initialization
        void Start()
        {
            GetComponent<Button>().onClick.AddListener(Show);
        }

        private void Show()
        {
            // Relies on MainMenuManager.Inst, which is set in the manager's Awake.
            MainMenuManager.Inst.ShowWindow(_windowPrefub);
        }
        // Update is called once per frame
        void Update()
        {
        
        }
    }
    
}
