/*
 * Shows dialogs made from Resources prefabs under an owner object, one at a time. CreateDialog
 * instantiates and parents a prefab and hooks its close event. Queue lines it up, and ShowNext
 * opens the head of the line only when no dialog is current. When a current dialog closes,
 * Dialog_OnClosed opens the next one, or, once none are open or waiting, clears OOC and sends
 * HideModalBG to the owner. Blocking dialogs skip the line and open over whatever is current.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SlotMachineLogic
{
    public class DialogManager
    {
        private readonly MonoBehaviour m_owner;
        /// <summary>
        /// Open dialogs. There is more than one only when blocking dialogs have been added over
        /// another.
        /// </summary>
        private readonly List<DialogView> m_current = new List<DialogView>();
        private readonly List<DialogView> m_queued = new List<DialogView>();

        public DialogManager(MonoBehaviour owner)
        {
            m_owner = owner;
        }

        public bool OOC { get; set; }

        public T CreateDialog<T>(string name, string path = "DialogPrefabs/") where T : DialogView
        {
            GameObject prefab = Resources.Load<GameObject>(path + name);
            if (prefab == null)
            {
                Debug.LogError("DialogManager: no dialog prefab at " + path + name);
                return null;
            }
            GameObject instance = (GameObject)UnityEngine.Object.Instantiate(prefab);
            SetParentFor(instance);
            T dialog = instance.GetComponent<T>();
            if (dialog == null)
            {
                Debug.LogError("DialogManager: " + path + name + " has no " + typeof(T).Name);
                UnityEngine.Object.Destroy(instance);
                return null;
            }
            // The close hook is set even if the dialog is never queued. Dialog_OnClosed then
            // returns early because the dialog is not current.
            dialog.OnDialogClosed += () => Dialog_OnClosed(dialog);
            return dialog;
        }

        public T CreateAndQueueDialog<T>(string name, bool blocking = false, string path = "DialogPrefabs/") where T : DialogView
        {
            T dialog = CreateDialog<T>(name, path);
            if (dialog != null)
            {
                Queue(dialog, blocking);
            }
            return dialog;
        }

        public void Queue<T>(T dialog, bool blocking = false) where T : DialogView
        {
            // A dialog already open or waiting is not added twice.
            if (dialog == null || m_current.Contains(dialog) || m_queued.Contains(dialog))
            {
                return;
            }
            // A blocking dialog skips the queue: it opens at once over the current ones (the purchase over its buy page).
            if (blocking)
            {
                dialog.blockingDialog = true;
                m_current.Add(dialog);
                dialog.Open();
                return;
            }
            m_queued.Add(dialog);
            // With nothing current, the dialog just queued opens here and is no longer in
            // m_queued, so it stays active.
            ShowNext();
            // A dialog made active (as a prefab instance is) waits hidden until its turn.
            if (m_queued.Contains(dialog))
            {
                dialog.gameObject.SetActive(false);
            }
        }

        public List<DialogView> GetCurrentDialogs()
        {
            // Unity's == null is true for destroyed objects, so dialogs destroyed elsewhere are
            // pruned before the copy is returned.
            m_current.RemoveAll(d => d == null);
            return new List<DialogView>(m_current);
        }

        public Queue<DialogView> GetQueuedDialogs()
        {
            m_queued.RemoveAll(d => d == null);
            return new Queue<DialogView>(m_queued);
        }

        public bool HasDialogQueued(Type type)
        {
            return GetCurrentDialogs().Exists(d => type.IsInstanceOfType(d)) || m_queued.Exists(d => d != null && type.IsInstanceOfType(d));
        }

        public void SetParentFor(GameObject instance)
        {
            if (m_owner != null && instance != null)
            {
                // worldPositionStays false keeps the prefab's local position and scale under the
                // owner.
                instance.transform.SetParent(m_owner.transform, false);
            }
        }

        public void CloseAllDialogs()
        {
            foreach (DialogView dialog in GetQueuedDialogs())
            {
                UnityEngine.Object.Destroy(dialog.gameObject);
            }
            // The queue is emptied before current dialogs close, so if a close reaches
            // Dialog_OnClosed, it cannot open a destroyed queued dialog.
            m_queued.Clear();
            foreach (DialogView dialog in GetCurrentDialogs())
            {
                dialog.Close();
            }
        }

        public void CloseForTransition()
        {
            CloseAllDialogs();
            OOC = false;
        }

        private void ShowNext()
        {
            m_queued.RemoveAll(d => d == null);
            // A blocking dialog that is still open also holds back the line.
            if (GetCurrentDialogs().Count > 0 || m_queued.Count == 0)
            {
                return;
            }
            DialogView next = m_queued[0];
            m_queued.RemoveAt(0);
            // The dialog counts as current before Open runs, so a close raised during Open is
            // still handled.
            m_current.Add(next);
            if (m_owner != null)
            {
                // DontRequireReceiver lets an owner without a ShowModalBG method ignore the
                // message.
                m_owner.SendMessage("ShowModalBG", SendMessageOptions.DontRequireReceiver);
            }
            next.Open();
        }

        private void Dialog_OnClosed(DialogView dialog)
        {
            m_queued.Remove(dialog);
            // Closes of dialogs that are not current, such as a dialog closed twice, stop here.
            if (!m_current.Remove(dialog))
            {
                return;
            }
            if (m_queued.Count > 0)
            {
                ShowNext();
            }
            else if (GetCurrentDialogs().Count == 0)
            {
                OOC = false;
                if (m_owner != null)
                {
                    m_owner.SendMessage("HideModalBG", SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
}
