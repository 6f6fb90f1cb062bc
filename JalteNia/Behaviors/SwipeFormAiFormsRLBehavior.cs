/*
 * Turns horizontal swipes on a RepeatableWrapLayout into form navigation. Attaching adds one
 * PanGestureRecognizer to the layout and subscribes to its PanUpdated event. The handler resets
 * totalX when a pan starts, overwrites it as the pan runs, and on completion compares it with
 * swipeThreshold: a leftward swipe calls formBaseViewModel.NextPage(NextPage) and a rightward one
 * calls formBaseViewModel.PreviousPage(PreviousPage). NextPage, PreviousPage and formBaseViewModel
 * are set from outside.
 */
using SOMEnterprise;
using SOMobileEnterprise.Models;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using AiForms.Layouts;

namespace JalteNia.Behaviors
{
    public class SwipeFormAiFormsRLBehavior : Behavior<RepeatableWrapLayout>
    {
        /// <summary>
        /// One recognizer per behavior instance, so the same object can be removed from the layout
        /// on detach.
        /// </summary>
        PanGestureRecognizer panGest = new PanGestureRecognizer();

        #region new next page property
        public string NextPage { get; set; }
        #endregion

        #region new previous page property
        public string PreviousPage { get; set; }
        #endregion

        #region new FormBaseViewModel property
        /// <summary>
        /// Must be set before a swipe past the threshold completes with a non-empty page name,
        /// because it is dereferenced then.
        /// </summary>
        public FormBaseViewModel formBaseViewModel { get; set; }
        #endregion

        #region swipe threshold
        /// <summary>
        /// A pan counts as a swipe only if it moves more than 49 units: a TotalX of -60 moves
        /// forward, -49 does nothing and 50 moves back.
        /// </summary>
        int swipeThreshold = 49;
        double totalX;
        #endregion

        #region OnAttachedTo
        protected override void OnAttachedTo(RepeatableWrapLayout bindable)
        {
            panGest.PanUpdated += PanGest_PanUpdated;

            bindable.GestureRecognizers.Add(panGest);

        }

        private void PanGest_PanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    {
                        this.totalX = 0;
                        break;
                    }
                case GestureStatus.Running:
                    {
                        // TotalX is measured from the start of the gesture, so it replaces the
                        // stored value instead of being added to it.
                        this.totalX = e.TotalX;
                        break;
                    }
                // A canceled pan leaves totalX as it is; the next Started resets it before it is
                // read again.
                case GestureStatus.Canceled:
                    break;
                case GestureStatus.Completed:

                    {
                        // A negative total means the finger moved left, which leads forward to
                        // NextPage; an empty NextPage means no navigation.
                        if (this.totalX < -this.swipeThreshold)
                        {
                            if(!string.IsNullOrEmpty(NextPage))
                            {
                                
                                this.formBaseViewModel.NextPage(this.NextPage);
                            }
                        }
                        else if (this.totalX > this.swipeThreshold)
                        {
                            if(!string.IsNullOrEmpty(PreviousPage))
                            {
                                this.formBaseViewModel.PreviousPage(this.PreviousPage);
                            }
                            
                        }
                        Console.WriteLine(this.totalX);
                        // Cleared after each completed pan so a later gesture cannot reuse this
                        // distance.
                        this.totalX = 0;
                        break;
                    }

            }
        }


        #endregion
        #region OnDetachingFrom
        /// <summary>
        /// Unsubscribes and removes the recognizer, so the layout stops raising pans into this
        /// behavior once it is detached.
        /// </summary>
        protected override void OnDetachingFrom(RepeatableWrapLayout bindable)
        {
            panGest.PanUpdated -= PanGest_PanUpdated;
            bindable.GestureRecognizers.Remove(panGest);
        }
        #endregion
    }
}
