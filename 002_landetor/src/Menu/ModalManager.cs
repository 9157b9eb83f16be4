/*
 * Tracks open popups in the order they were added and places each one by depth. Each sortable
 * entry gets a z offset of minus 350 minus the depths of all earlier entries, and its canvases get
 * a "UI Popup n" sorting layer, with n rising to at most 5. Update drops entries whose modal is
 * closed or destroyed and then reorders the rest.
 */
using System;
using System.Collections.Generic;
using landetor.Common;
using UnityEngine;

namespace landetor.Menu
{
	public abstract class IModal : MonoBehaviour
	{
		public virtual bool IsOpen()
		{
			return gameObject.activeSelf;
		}
	}

	public class ModalManager
	{
		const int maxNumLayers = 5;

		NotificationView notificationView;
		readonly List<ModalStack> stack = new List<ModalStack>();
		readonly int startDepth = 350;

		public void Show(IModal modal, int modalDepth = 450, bool dontSort = false, bool forward = true, bool down = false, bool up = false)
		{
			Add(modal, modalDepth, dontSort);
			UIUtils.Show(modal, forward, down, up);
		}

		public void ShowDirection(IModal modal, int modalDepth = 300, bool dontSort = false, UIUtils.Direction menuDirection= UIUtils.Direction.Left)
		{
			Add(modal, modalDepth, dontSort);
			UIUtils.Show(modal, menuDirection);
		}

		/// <summary>
		/// Adding a modal that is already listed returns without reordering, so its first depth and
		/// dontSort values stay in effect.
		/// </summary>
		public void Add(IModal modal, int modalDepth = 300, bool dontSort = false)
		{
			foreach (var t in stack)
			{
				var t1 = t;
				if (t1.modal == modal)
					return;
			}
			var modalStack = new ModalStack();
			modalStack.depth = modalDepth;
			modalStack.modal = modal;
			modalStack.dontSort = dontSort;
			stack.Add(modalStack);

			ReOrderModals();
		}

		public ModalStack GetTopVisible()
		{
			for (var i = stack.Count - 1; i >= 0; i--)
			{
				var t = stack[i];
				var t1 = t;
				if (t1.modal.IsOpen())
					return t1;
			}

			return null;
		}

		public void Update()
		{
			var updateStack = false;
			for (var i = stack.Count - 1; i >= 0; i--)
			{
				var t = stack[i];
				var t1 = t;
				// A destroyed modal compares equal to null under Unity's overloaded comparison, so
				// it is removed here as well.
				if (t1.modal == null || !t1.modal.IsOpen())
				{
					updateStack = true;
					stack.RemoveAt(i);
				}
			}

			if (updateStack)
			{
				ReOrderModals();
			}
		}

		void ReOrderModals()
		{
			// Example: entries with depths 450 and 10 get z values of -350 and -800, and the
			// notification view gets -810. A dontSort entry keeps its position and layer but still
			// adds its depth.
			var depthInTotal = startDepth;
			var layerIndex = 1;
			foreach (var t in stack)
			{
				var curDepth = depthInTotal;
				if (!t.dontSort)
				{
					var startPos =  t.modal.gameObject.transform.localPosition;
					startPos.z = (-curDepth);
					t.modal.gameObject.transform.localPosition = startPos;

					var c = t.modal.gameObject.GetComponentsInChildren<Canvas>(true);
					foreach (var t1 in c)
						t1.sortingLayerName = "UI Popup "
							+ layerIndex;

					UIUtils.InheritSortingLayer(t.modal.gameObject, true);
					layerIndex = Math.Min(layerIndex + 1, maxNumLayers);
				}

				depthInTotal += t.depth;
			}

			if (notificationView)
				notificationView.SetDepth(-depthInTotal);
		}

		public bool IsModalVisible()
		{
			for (var i = 0; i < stack.Count; i++)
			{
				var t = stack[i];
				var t1 = t;
				if (t1.modal != null && t1.modal.IsOpen())
					return true;
			}

			return false;
		}

		public void SetNotificationView(NotificationView notificationView)
		{
			this.notificationView = notificationView;
		}

		public class ModalStack
		{
			public IModal modal;
			public int depth;
			public bool dontSort;
		}
	}
}
