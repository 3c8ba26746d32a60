/*
 * Collects the name, surname and phone number for a new recruitment and passes the three current
 * texts to ViewModel.CheckData when the floating button is pressed.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Telephony;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.ViewModels;
using Google.Android.Material.FloatingActionButton;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = "RecruitmentDataActivity")]
    public class RecruitmentDataActivity : BasePageActivity<RecruitmentDataViewModel>
    {

        EditText nameTextField;
        EditText surnameTextField;
        EditText telephoneTextField;
        FloatingActionButton fabButtonSimple;
        TextView infoNuovoReclutamentoText;

        protected override void OnCreate(Bundle bundle)
        {
            // The theme is set before base.OnCreate so that it applies to the views created there
            // and to the layout inflated below.
            SetTheme(Resource.Style.EditTextTheme);
            base.OnCreate(bundle);

            activateUIEditMode();

            LayoutInflater.Inflate(Resource.Layout.RecruitmentDataLayout, frameLayout);

            titleToolbar.Text = GetString(Resource.String.Recruitment_RecruitmentDataTitle);

            nameTextField = FindViewById<EditText>(Resource.Id.nomeDaTastiera);
            surnameTextField = FindViewById<EditText>(Resource.Id.cognomeDaTastiera);
            telephoneTextField = FindViewById<EditText>(Resource.Id.telefonoDaTastiera);
            infoNuovoReclutamentoText = FindViewById<TextView>(Resource.Id.infoNuovoReclutamento);

            fabButtonSimple = FindViewById<FloatingActionButton>(Resource.Id.fabButtonSimple);
            fabButtonSimple.SetImageResource(Resource.Drawable.i_cs_add_white_new);
            // Raw field texts are passed to CheckData; this activity does no checking of its own.
            fabButtonSimple.Click += delegate
            {
                ViewModel.CheckData(nameTextField.Text, surnameTextField.Text, telephoneTextField.Text);
            };

            // Switches the telephone field to the phone keyboard.
            telephoneTextField.InputType = Android.Text.InputTypes.ClassPhone;
            infoNuovoReclutamentoText.Text = GetString(Resource.String.Recruitment_RecruitmentDataText);
        }

        protected override void OnResume()
        {
            // CheckAutoHide runs before base.OnResume on every resume.
            ViewModel.CheckAutoHide();
            base.OnResume();
        }
    }
}
