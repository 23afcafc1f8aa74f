using AndroidX.AppCompat.App;
using DraneRex.Droid.Fragments;
using DraneRex.Shared.ViewModels;

namespace DraneRex.Droid.Helpers
{
    /// <summary>
    /// Asks for consent to personalised ads. DialogueGDPRConsent comes first; declining it opens
    /// DialogueGDPRNPAConsent, which offers non-personalised ads and whose back buttons return to
    /// the first dialog. The answer is stored once the learner picks personalised or
    /// non-personalised ads; cancelling the first dialog stores nothing, so the question comes again.
    /// </summary>
    public class GDPRConsent
    {
        private readonly AppCompatActivity activity;
        private readonly bool isConsentRequired;

        /// <param name="isConsentRequired">Whether this learner is to be asked at all: true in the
        /// EEA, or when the learner asks to change their choice.</param>
        public GDPRConsent(AppCompatActivity activity, bool isConsentRequired)
        {
            this.activity = activity;
            this.isConsentRequired = isConsentRequired;
        }

        /// <param name="isForced">Ask even when the learner has already answered.</param>
        public void ShowConsent(bool isForced)
        {
            if (isConsentRequired && (isForced || !AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsGDPRConsentFinished)))
            {
                ShowPersonalDataDialogue();
            }
        }

        private void ShowPersonalDataDialogue()
        {
            var dialogue = new DialogueGDPRConsent();
            dialogue.Cancelable = true;
            dialogue.OnDialogueComplete += ConsentDialogue_OnDialogueComplete;
            dialogue.Show(activity.SupportFragmentManager.BeginTransaction(), "gdpr_consent");
        }

        private void ConsentDialogue_OnDialogueComplete(object sender, OnDialogueGDPRArgs e)
        {
            if (e.IsConfirmed)
            {
                StoreConsent(true);
            }
            else
            {
                var dialogue = new DialogueGDPRNPAConsent();
                dialogue.Cancelable = true;
                dialogue.OnDialogueAgreeNPAComplete += NPADialogue_OnDialogueAgreeNPAComplete;
                dialogue.Show(activity.SupportFragmentManager.BeginTransaction(), "gdpr_npa_consent");
            }
        }

        private void NPADialogue_OnDialogueAgreeNPAComplete(object sender, OnDialogueGDPRNPAArgs e)
        {
            if (e.IsConfirmed)
            {
                StoreConsent(false);
            }
            else
            {
                ShowPersonalDataDialogue();
            }
        }

        private static void StoreConsent(bool isPersonalDataConsentGiven)
        {
            AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsGDPRConsentGiven, isPersonalDataConsentGiven);
            AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsGDPRConsentFinished, true);
        }
    }
}
