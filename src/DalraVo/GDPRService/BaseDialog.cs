/*
 * A reusable popup panel whose buttons, titles and visibility are set by callers. Awake hides the
 * panel and attaches Hide to each button as the autoHide and close rules allow. Callers then set
 * titles, add click listeners and call Show. Hide turns off the panel and the blocker, clears
 * every script-added click listener and puts back only Hide. Listeners added through the AddOn
 * methods therefore last until the next Hide and must be added again before each Show. While
 * cancelable is set, Update closes the panel on a mouse press outside its rectangle.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DalraVo.GDPRService
{
    public class BaseDialog : MonoBehaviour
    {
        /// <summary>
        /// The dialog's own RectTransform, taken in Awake; Show and Hide toggle its GameObject, and
        /// Update tests clicks against its screen rectangle.
        /// </summary>
        private RectTransform panel;                
        [SerializeField] protected ScrollRect scrollRect;

        [SerializeField] private Button positiveButton;      
        [SerializeField] private Button negativeButton;       
        [SerializeField] private Button neutralButton;        
        [SerializeField] private Button closeButton;          

        [SerializeField] private TextMeshProUGUI title;
        [SerializeField] private TextMeshProUGUI positiveTitle;
        [SerializeField] private TextMeshProUGUI negativeTitle;
        [SerializeField] private TextMeshProUGUI neutralTitle;
        /// <summary>
        /// Optional blocker object: Show turns it on only when autoBlock is set, and every Hide
        /// turns it off.
        /// </summary>
        public GameObject block;

        /// <summary>
        /// Defaults to false, so clicks outside the panel do nothing until SetCancelable(true) is
        /// called.
        /// </summary>
        private bool cancelable;

        /// <summary>
        /// Lets SetAutoBlock know whether to turn the blocker on at once or wait for the next Show.
        /// </summary>
        private bool isShown = false;

        /// <summary>
        /// When true, the positive, negative and neutral buttons close the dialog; the close button
        /// closes it whatever this value is.
        /// </summary>
        private bool autoHide = true;
        private bool autoBlock = true;

        private void Awake()
        {

            this.panel = this.gameObject.GetComponent<RectTransform>();
            
            // The negative button starts hidden, and Hide hides it again, so
            // ActivateNegativeButton(true) is needed before each Show that should include it.
            negativeButton.gameObject.SetActive(false);

            // With its own GameObject inactive, this component gets no Update calls until Show
            // reactivates it.
            this.panel.gameObject.SetActive(false);

            if (this.positiveButton != null && autoHide)
            {
                positiveButton.onClick.AddListener(Hide);
            }

            if (this.negativeButton != null && autoHide)
            {
                negativeButton.onClick.AddListener(Hide);
            }

            if (this.neutralButton != null && autoHide)
            {
                neutralButton.onClick.AddListener(Hide);
            }

            if (this.closeButton != null)
            {
                closeButton.onClick.AddListener(Hide);
            }

        }

        private void Update()
        {

            // GetMouseButton is true on every frame the button is held, so a press or drag
            // anywhere outside the panel closes it. The overload without a camera argument treats
            // the rectangle as lying on a screen-space overlay canvas.
            if (cancelable && Input.GetMouseButton(0) && this.panel.gameObject.activeSelf &&
                !RectTransformUtility.RectangleContainsScreenPoint(this.panel, Input.mousePosition))
            {
                Hide();
            }

        }

        public void SetCancelable(bool cancelable)
        {

            this.cancelable = cancelable;

        }

        public void SetAutoHide(bool autoHide)
        {

            // Only a real change is acted on, so repeated calls with the same value do not stack
            // duplicate Hide listeners.
            if (this.autoHide != autoHide)
            {
                if (autoHide)
                {

                    this.autoHide = true;

                    // The change outlasts later Hide calls, because Hide re-adds Hide to these
                    // buttons according to autoHide.
                    this.positiveButton.onClick.AddListener(Hide);
                    this.negativeButton.onClick.AddListener(Hide);
                    this.neutralButton.onClick.AddListener(Hide);

                }
                else
                {

                    this.autoHide = false;

                    this.positiveButton.onClick.RemoveListener(Hide);
                    this.negativeButton.onClick.RemoveListener(Hide);
                    this.neutralButton.onClick.RemoveListener(Hide);

                }
            }
        }

        public void SetAutoBlock(bool state)
        {
            // Turning blocking on shows the blocker only if the dialog is already visible; turning
            // it off hides the blocker at once, even while the dialog is shown.
            if (state)
            {
                autoBlock = true;
                if (isShown && block != null) block.gameObject.SetActive(true);
            }
            else
            {
                autoBlock = false;
                if (block != null) block.gameObject.SetActive(false);
            }
        }

        public void SetPositiveTitle(string text)
        {
            if (positiveTitle != null)
            {
                positiveTitle.text = text;
            }
        }

        public void SetNegativeTitle(string text)
        {
            if (negativeTitle != null)
            {
                negativeTitle.text = text;
            }
        }

        public void SetNeutralTitle(string text)
        {
            if (neutralTitle != null)
            {
                neutralTitle.text = text;
            }
        }

        public void SetTitle(string text)
        {

            this.title.text = text;

        }

        public void ActivateNegativeButton(bool active)
        {
            if (this.negativeButton != null) this.negativeButton.gameObject.SetActive(active);
        }

        public void ActivateNeutralButton(bool active)
        {
            if (this.neutralButton != null) this.neutralButton.gameObject.SetActive(active);
        }

        /// <summary>
        /// Listeners added here are cleared by the next Hide, so they have to be added again for
        /// each showing.
        /// </summary>
        public void AddOnPositiveListener(UnityEngine.Events.UnityAction listener)
        {

            if (this.positiveButton != null) this.positiveButton.onClick.AddListener(listener);

        }

        public void AddOnNegativeListener(UnityEngine.Events.UnityAction listener)
        {

            if (this.negativeButton != null) this.negativeButton.onClick.AddListener(listener);

        }

        public void AddOnNeutralListener(UnityEngine.Events.UnityAction listener)
        {

            if (this.neutralButton != null) this.neutralButton.onClick.AddListener(listener);

        }

        public void AddOnCloseListener(UnityEngine.Events.UnityAction listener)
        {

            if (this.closeButton != null) this.closeButton.onClick.AddListener(listener);

        }

        public void Show()
        {

            this.panel.gameObject.SetActive(true);

            // A normalized vertical position of 1 is the top, so every showing starts scrolled to
            // the beginning.
            if (this.scrollRect != null) this.scrollRect.verticalNormalizedPosition = 1;

            isShown = true;
            if (autoBlock && block != null) block.gameObject.SetActive(true);

        }

        public void Hide()
        {

            // Hiding the negative button here puts the dialog back into the same default state
            // that Awake sets.
            this.negativeButton.gameObject.SetActive(false);
            this.panel.gameObject.SetActive(false);

            isShown = false;

            if (this.positiveButton != null)
            {
                // RemoveAllListeners clears only listeners added from script and leaves
                // inspector-set ones. Hide is added back afterwards so that autoHide buttons keep
                // closing the dialog.
                this.positiveButton.onClick.RemoveAllListeners();
                if (autoHide) this.positiveButton.onClick.AddListener(Hide);
            }

            if (this.negativeButton != null)
            {
                this.negativeButton.onClick.RemoveAllListeners();
                if (autoHide) this.negativeButton.onClick.AddListener(Hide);
            }

            if (this.neutralButton != null)
            {
                this.neutralButton.onClick.RemoveAllListeners();
                if (autoHide) this.neutralButton.onClick.AddListener(Hide);
            }

            if (this.closeButton != null)
            {
                this.closeButton.onClick.RemoveAllListeners();
                // The close button always gets Hide back, whether or not autoHide is set.
                this.closeButton.onClick.AddListener(Hide);
            }

            if (block != null) block.gameObject.SetActive(false);

        }

    }
}
