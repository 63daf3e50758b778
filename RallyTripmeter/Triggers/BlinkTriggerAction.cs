/*
 * Blinks the bound element while its view model's IsGpsNotReady is true; each 1.4-second cycle
 * fades opacity from 1 to 0 and back in 16 ms frames.
 */
using Xamarin.Forms;

using RallyTripmeter.ViewModels;

namespace RallyTripmeter.Triggers
{
    public class BlinkTriggerAction : TriggerAction<VisualElement>
    {
        protected override void Invoke(VisualElement sender)
        {
            // BindingContext must be an AbstractViewModel, or the cast fails.
            var viewModel = (AbstractViewModel) sender.BindingContext;

            if (viewModel.IsGpsNotReady)
            {
                var parentAnimation = new Animation();
                var fadeOut = new Animation(f => sender.Opacity = f, 1, 0, Easing.Linear);
                var fadeIn = new Animation(f => sender.Opacity = f, 0, 1, Easing.Linear);

                parentAnimation.Add(0, 0.5, fadeOut);
                parentAnimation.Add(0.5, 1, fadeIn);
                // The repeat callback is checked after each cycle, so blinking ends at full
                // opacity once GPS is ready.
                parentAnimation.Commit(sender, "BlinkingVisualElement", 16, 1400, null, null, () => viewModel.IsGpsNotReady);
            }
        }
    }
}
