/*
 * Lets an administrator step through the questions of one survey and start or stop each one on the
 * server. An index into Parameters.SurveyItem.Questions selects CurrentQuestion. The Next and
 * Previous commands move that index within bounds and then report the question's state, which is
 * derived from its start and end dates. Start and Stop send the survey id and question number
 * through the survey data store, copy the returned dates into the question and announce the
 * result. A SignalR SurveyClient carrying app and device details is built in the constructor and
 * is connected or disconnected in the background.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using EldaTia.App.Core.Config;
using static EldaTia.App.Core.Config.LanguageKeys;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Services;
using EldaTia.App.Core.SignalR;
using MvvmCross;
using MvvmCross.Commands;
using Microsoft.Maui.Devices;

namespace EldaTia.App.Core.ViewModels
{
    /// <summary>
    /// ViewModels class for Survey Admin Detail Screen
    /// </summary>
    public class SurveyAdminDetailViewModel : JustViewModelBase<SurveyAdminDetailViewModel.Params>
    {
        /// <summary>
        /// Raised only when Next or Previous actually moves the index.
        /// </summary>
        public Action OnChangedQuestion { get; set; }
        public Action<StateQuestion> OnStateChangedQuestion { get; set; }

        /// <summary>
        /// Starts at -1, before the first question, so CurrentQuestion and the properties built on
        /// it need one NextQuestion first; that first step moves the index to 0.
        /// </summary>
        private int currentIndexQuestion = -1;
        public SurveyClient SurveyClient { get; }

        public IDataStore<Survey> DataStore => Mvx.IoCProvider.Resolve<IDataStore<Survey>>();
        public SurveyAdminDetailViewModel() : base()
        {
            SurveyClient = new SurveyClient(StaticConf.SyncServiceNames.ServerSignalR, new SurveyClientInfoModel()
            {
                AppVersion = AppManager.Instance.JustUserPreferences.CurrentAppVersion,
                DeviceID = AppManager.Instance.SyncPropertiesJust.DeviceIDServer,
                DeviceIdiom = DeviceInfo.Idiom.ToString(),
                DeviceManufacturer = DeviceInfo.Manufacturer,
                DeviceModel = DeviceInfo.Model,
                DevidePlatform = DeviceInfo.Platform.ToString(),
                DeviceVersion = DeviceInfo.VersionString,
                UserName = AppManager.Instance.JustUserPreferences.Username
            });
        }

        /// <summary>
        /// Indexes the list directly with currentIndexQuestion, so it is valid only for values from
        /// 0 to Count - 1.
        /// </summary>
        public SurveyAdminQuestion CurrentQuestion => Parameters.SurveyItem.Questions[currentIndexQuestion];

        public MvxCommand NextQuestion => _commandNextQuestion = _commandNextQuestion ?? new MvxCommand(() =>
        {
            ExecuteNextQuestion();
            OnStateChangedQuestion?.Invoke(this.CurrentStateQuestion);
        });


        /// <summary>
        /// With 3 questions this is true at index 2.
        /// </summary>
        public bool isLastQuestion => currentIndexQuestion == Parameters.SurveyItem.Questions.Count - 1;

        public bool isFirstQuestion => currentIndexQuestion == 0;

        /// <summary>
        /// True when some other question, compared by Prog, has started and not yet ended.
        /// </summary>
        public bool ExistQuestionStarted => Parameters.SurveyItem.Questions.Where(x => x.DateStarted.HasValue && !x.DateEnded.HasValue && x.Prog != CurrentQuestion.Prog).FirstOrDefault() != null;

        /// <summary>
        /// Created before a start date exists, Ended once an end date exists, otherwise Started.
        /// </summary>
        public StateQuestion CurrentStateQuestion
        {
            get
            {
                if (CurrentQuestion.DateStarted.HasValue == false)
                    return StateQuestion.Created;
                else
                {
                    if (CurrentQuestion.DateEnded.HasValue == true)
                        return StateQuestion.Ended;
                    else
                        return StateQuestion.Started;
                }
            }
        }

        private MvxCommand _commandNextQuestion;
        private MvxCommand _commandPreviousQuestion;
        public MvxCommand PreviousQuestion => _commandPreviousQuestion = _commandPreviousQuestion ?? new MvxCommand(() =>
        {
            ExecutePreviousQuestion();
            OnStateChangedQuestion?.Invoke(this.CurrentStateQuestion);
        });
        private MvxAsyncCommand _commanStopQuestion;
        private MvxAsyncCommand _commanStartQuestion;
        public MvxAsyncCommand StartQuestion => _commanStartQuestion = _commanStartQuestion ?? new MvxAsyncCommand(async () =>
        {
            var res = await ExecuteStartStopQuestion(true);
            HandleStartStopResult(res, true);
        });

        private void HandleStartStopResult(SurveyQuestionStateResponseModel ris, bool isStart)
        {
            // A null response, or one with an error text, skips the date update and shows that
            // text as an error; the text is null when the response itself is null.
            if (ris != null && string.IsNullOrEmpty(ris.ErrorMessage))
            {
                UpdateStartStopQuestion(ris.DateStarted, ris.DateEnded);
                StateQuestion state = StateQuestion.Started;
                var title = TextSource.GetText("SurveyStartConfirmTitle");
                // The question number Prog fills the placeholder of the translated message.
                var message = String.Format(TextSource.GetText("SurveyStartConfirmMessage"), CurrentQuestion.Prog);
                if (isStart == false)
                {
                    state = StateQuestion.Ended;
                    title = TextSource.GetText("SurveyEndConfirmTitle");
                    message = String.Format(TextSource.GetText("SurveyEndConfirmMessage"), CurrentQuestion.Prog);
                }
                OnStateChangedQuestion?.Invoke(state);
                OnAlertMessage?.Invoke(title, message, MessageType.Success);
            }
            else
                OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Error, ris?.ErrorMessage, MessageType.Error);

        }

        private void UpdateStartStopQuestion(DateTime? dateStarted, DateTime? dateEnded)
        {
            // Only dates the server returned overwrite the local ones; for example, a stop reply
            // without DateStarted keeps the existing start date.
            CurrentQuestion.DateStarted = dateStarted.HasValue ? dateStarted : CurrentQuestion.DateStarted;
            CurrentQuestion.DateEnded = dateEnded.HasValue ? dateEnded : CurrentQuestion.DateEnded;
        }

        public MvxAsyncCommand StopQuestion => _commanStopQuestion = _commanStopQuestion ?? new MvxAsyncCommand(async () =>
        {
            var res = await ExecuteStartStopQuestion(false);
            HandleStartStopResult(res, false);
        });

        /// <summary>
        /// The guard stops the index at Count - 1, the last question; for example, with
        /// 3 questions it can become at most 2.
        /// </summary>
        void ExecuteNextQuestion()
        {
            if (currentIndexQuestion + 1 < Parameters.SurveyItem.Questions.Count)
            {
                ++currentIndexQuestion;
                OnChangedQuestion?.Invoke();
            }
        }

        void ExecutePreviousQuestion()
        {
            // Stops at index 0; from -1 or 0 nothing changes and no event is raised.
            if (currentIndexQuestion - 1 >= 0)
            {
                --currentIndexQuestion;
                OnChangedQuestion?.Invoke();
            }
        }


        private async Task<SurveyQuestionStateResponseModel> ExecuteStartStopQuestion(bool is_start)
        {
            // The cast requires the registered IDataStore<Survey> to be a DataStoreSurvey.
            var ds = (DataStoreSurvey)DataStore;
            Guid surveyId = Guid.Empty;
            Guid.TryParse(Parameters.SurveyItem.ID, out surveyId);
            var model = new SurveyStartRequestModel()
            {
                SurveyId = surveyId,
                Prog = CurrentQuestion.Prog
            };
            // is_start chooses between starting and stopping the same question.
            return await ds.StartStopSurveyAsync(model, is_start);
        }



        public void Connect()
        {
            // Runs on the thread pool and returns at once, so the caller does not see connection
            // errors.
            Task.Run(async () =>
            {
                await SurveyClient.Connect();
            });
        }
        public void Disconnect()
        {
            Task.Run(() =>
            {
                SurveyClient.Disconnect();
            });
        }

        public class Params : VQMvxParams
        {
            public Survey SurveyItem { get; set; }
            public Params(Survey _survey)
            {
                SurveyItem = _survey;
            }

        }

        /// <summary>
        /// CurrentStateQuestion yields Created, Started or Ended, and HandleStartStopResult passes
        /// Started or Ended.
        /// </summary>
        public enum StateQuestion
        {
            Created,
            Started,
            Ended,
            Selected
        }

    }
}
