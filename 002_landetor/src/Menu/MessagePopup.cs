/*
 * A popup with a message and optional OK and cancel buttons, shown through the shared modal
 * manager. OnOk and OnCancel run the matching stored callback, if one is set, and then deactivate
 * the popup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu
{
	public class MessagePopup : IModal
	{
		public Text okButtonText;
		public Text cancelButtonText;
		public Text description;
		public Button okButton;
		public Button cancelButton;

		/// <summary>
		/// Start as empty lambdas, so OnOk or OnCancel before any Show do nothing. Show may replace
		/// them with null, which both handlers check for.
		/// </summary>
		OnOkPressed onOkPressedInvoker = () => { };
		OnCancelPressed onCancelPressedInvoker = () => { };

		MenuSystems menuSystems;

		public void Init(MenuSystems menuSystems)
		{
			this.menuSystems = menuSystems;
			gameObject.SetActive(false);
		}

		public void Show(string text, bool cancel = false, OnOkPressed okCallback = null, OnCancelPressed cancelCallback = null, bool ok = true, string okText = "OK", string cancelText = "CANCEL")
		{
			description.text = text;
			okButton.gameObject.SetActive(ok);
			onOkPressedInvoker = okCallback;
			onCancelPressedInvoker = cancelCallback;
			cancelButton.gameObject.SetActive(cancel);
			// Depth 10 is what this popup adds to the z offset of any modal stacked after it in
			// the modal manager.
			menuSystems.modalManager.Show(this, 10, false, true);
			if (ok)
				this.okButtonText.text = okText;
			if (cancel)
				this.cancelButtonText.text = cancelText;
		}

		/// <summary>
		/// Only deactivates the popup; ModalManager.Update drops it from the stack on its next run,
		/// because IsOpen then returns false.
		/// </summary>
		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void OnOk()
		{
			if (onOkPressedInvoker != null)
				onOkPressedInvoker();
			Hide();
		}

		public void OnCancel()
		{
			if (onCancelPressedInvoker != null)
				onCancelPressedInvoker();
			Hide();
		}

		public delegate void OnOkPressed();

		public delegate void OnCancelPressed();
	}
}
