/*
 * Shows toast popups one at a time from a first-in, first-out queue of ToasterConfig entries.
 * Queue adds a config and starts it at once when nothing is showing. Update must be called
 * regularly by the owner, and it retires the current toast once its Duration has elapsed unless
 * IgnoreDuration is set. DismissToaster retires the visible toast or drops a queued one. PopNext
 * is the one step that changes Current, LastToaster and the queue: it slides the visible view back
 * to its start position, and only when that tween finishes does it spawn, populate and slide in
 * the next view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

namespace Assets.SlotMachineLogic
{
    /// <summary>
    /// Describes one toast; when IgnoreDuration is true, Duration is not checked and the toast
    /// stays until DismissToaster is called with this same instance.
    /// </summary>
    public class ToasterConfig
    {
        public ToasterConfig()
        {
			this.IgnoreDuration = false;
        }

        /// <summary>
        /// Seconds used for both the slide-in and the slide-out tween, read back through the view's
        /// Config.
        /// </summary>
        public float AnimationTime = .5f;
        public string Title { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
        public TimeSpan Duration { get; set; }
        public Vector3 StartPosition { get; set; }
        public Vector3 EndPosition { get; set; }
        public bool IgnoreDuration { get; set; }
        public ToasterView ToasterPrefabOverride { get; set; }
        /// <summary>
        /// Invoked after Populate but before the view is positioned and tweened, so it can adjust
        /// the freshly spawned view.
        /// </summary>
        public Action<ToasterView> OnInit { get; set; }
    }

    public class ToasterManager
    {
        public ToasterManager(ToasterView toasterPrefab)
        {
            this.ToasterPrefab = toasterPrefab;
            this.ConfigQueue = new List<ToasterConfig>();
        }

        private ToasterView ToasterPrefab { get; set; }

        private List<ToasterConfig> ConfigQueue { get; set; }
        /// <summary>
        /// Config being shown or sliding in; null while idle and while the previous view is sliding
        /// out.
        /// </summary>
        private ToasterConfig Current { get; set; }
        private DateTime StartTime { get; set; }
        /// <summary>
        /// View on screen; it stays set during the slide-out, so further PopNext calls wait for the
        /// tween callback instead of spawning another toast.
        /// </summary>
        private ToasterView LastToaster { get; set; }

        public void Queue(ToasterConfig config)
        {
            this.ConfigQueue.Add(config);
            if (this.Current == null)
            {
                this.PopNext();
            }
        }

        public void Update()
        {
            if (this.Current != null)
            {
                // Example: with a Duration of 3 seconds and the default AnimationTime of .5, the
                // slide-out starts on the first Update at least 3 seconds after spawning, and the
                // next toast appears about half a second later.
                if (DateTime.UtcNow - this.StartTime >= this.Current.Duration && !this.Current.IgnoreDuration)
                {
                    this.PopNext();
                }
            }
        }

        public void DismissToaster(ToasterConfig toaster)
        {
            // Matched by reference, so the caller must pass the same config instance it queued.
            if (this.Current == toaster)
            {
                this.PopNext();
            }
            else if (this.ConfigQueue.Contains(toaster))
            {
                this.ConfigQueue.RemoveAt(this.ConfigQueue.IndexOf(toaster));
            }
        }

        private void PopNext()
        {
            // Unity's bool check on a component is false when the field is null and also once the
            // object has been destroyed.
            if (this.LastToaster)
            {
                // When Current is already null, a slide-out is in progress, so only Current is
                // cleared and no second tween is started.
                if (this.Current != null)
                {
                    HOTween.To(this.LastToaster.transform, this.LastToaster.Config.AnimationTime, 
                        new TweenParms()
									   .Prop("position", this.LastToaster.StartPosition)
                                       .Ease(EaseType.EaseInSine)
                                       .OnComplete(new TweenDelegate.TweenCallbackWParms(t =>
                                                                                                                          {
                                                                                                                                  if (this.LastToaster != null)
                                                                                                                                  {
                                                                                                                                          this.LastToaster.Close();
                                                                                                                                          UnityEngine.Object.Destroy(this.LastToaster.gameObject);
                                                                                                                                          this.LastToaster = null;
                                                                                                                                          // With LastToaster now null, this call shows the
                                                                                                                                          // next queued config; with an empty queue it stops
                                                                                                                                          // at the count check.
                                                                                                                                          this.PopNext();
                                                                                                                                  }
                                                                                                                          })));
                }
                this.Current = null;
                return;
            }

            if (this.ConfigQueue.Count == 0)
            {
                return;
            }

            // Timing starts when the view is spawned, so the slide-in counts toward Duration.
            this.StartTime = DateTime.UtcNow;

            this.Current = this.ConfigQueue[0];
            this.ConfigQueue.RemoveAt(0);

            ToasterView view = null;
            if (this.Current.ToasterPrefabOverride != null)
            {
                view = UnityEngine.Object.Instantiate(this.Current.ToasterPrefabOverride) as ToasterView;
            }
            else
            {
                view = UnityEngine.Object.Instantiate(this.ToasterPrefab) as ToasterView;
            }
            
            view.Populate(this.Current);
            if (this.Current.OnInit != null)
            {
                this.Current.OnInit(view);
            }
            view.transform.position = this.Current.StartPosition;

            // The tween length comes from view.Config, which Populate has just set to Current.
            HOTween.To(view.transform, view.Config.AnimationTime, new TweenParms()
			                                                                   .Prop("position", Current.EndPosition));

            this.LastToaster = view;
        }
    }
}
