/*
 * Lets the user choose an update channel and toggle automatic updates. Choosing a channel at the
 * Dev code level first asks for confirmation. On refusal, the previous channel is restored through
 * a call queued on the dispatcher. Otherwise the channel id is stored and an update check starts
 * without being awaited. While the screen is active it listens for the update service's status
 * changes, so it can re-evaluate whether the channel may be changed during a check or download.
 */
using System.Windows;
using System.Threading.Tasks;
using System.Threading;
using Dorrimex.Core;
using Dorrimex.Core.Update;
using Dorrimex.Framework.Extensions;
using Dorrimex.Properties;
using Dorrimex.Services.Interfaces;
using Dorrimex.ViewModels.Utilities;
using Caliburn.Micro;

namespace Dorrimex.ViewModels.Settings
{
    internal sealed class UpdateViewModel : Screen
    {
        public UpdateViewModel()
        {
        }

        public UpdateViewModel(ISettingsService settings, IUpdateService updateService, IWindowManager windowManager)
        {
            _settings = settings;
            _updateService = updateService;
            _windowManager = windowManager;

            _currentUpdateChannel = _updateService.CurrentUpdateChannel;
            // The channel list is copied into a bindable collection once, at construction.
            UpdateChannels = new BindableCollection<IUpdateChannel>(_updateService.UpdateChannels);
            CurrentVersionString = string.Format(Resources.Update_CurrentVersion, Global.FriendlyVersion);
        }

        public string CurrentVersionString { get; }

        public BindableCollection<IUpdateChannel> UpdateChannels { get; }

        public IUpdateChannel CurrentUpdateChannel
        {
            get => _currentUpdateChannel;
            set
            {
                if (Equals(value, _currentUpdateChannel)) return;

                // The field takes the new channel before the question is asked, so the getter
                // already returns it while the dialog is open.
                IUpdateChannel originalValue = _currentUpdateChannel;
                _currentUpdateChannel = value;

                if (_currentUpdateChannel.CodeLevel == CodeLevel.Dev && !SwitchToUnstableChannelQuestion())
                {
                    // The revert is queued rather than done inline. It runs after the current
                    // binding update, and its notification moves the selector back to the previous
                    // channel.
                    Application.Current.Dispatcher?.BeginInvoke(new System.Action(() =>
                    {
                        _currentUpdateChannel = originalValue;
                        NotifyOfPropertyChange(nameof(CurrentUpdateChannel));
                    }));
                }
                else
                {
                    // Only the channel's id is stored; the update check below is started without
                    // waiting for it.
                    _settings.UpdateChannel = _currentUpdateChannel.Id;
                    _updateService.CheckForUpdatesAsync().Forget();
                    NotifyOfPropertyChange(nameof(CurrentUpdateChannel));
                }
            }
        }

        /// <summary>
        /// False while the service is checking for or downloading an update; any other status
        /// allows a change.
        /// </summary>
        public bool CanChangeCurrentUpdateChannel =>
            _updateService.UpdateStatus != UpdateStatus.CheckingForUpdate &&
            _updateService.UpdateStatus != UpdateStatus.DownloadingUpdate;

        public bool UpdateAutomatically
        {
            get => _settings.UpdateAutomatically;
            set
            {
                if (value.Equals(_settings.UpdateAutomatically)) return;

                _settings.UpdateAutomatically = value;

                NotifyOfPropertyChange(nameof(UpdateAutomatically));
            }
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);

            // Subscribing here and unsubscribing in OnDeactivateAsync keeps the handler attached
            // only while the screen is active.
            _updateService.UpdateStatusChanged += OnUpdateStatusChanged;
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await base.OnDeactivateAsync(close, cancellationToken);

            _updateService.UpdateStatusChanged -= OnUpdateStatusChanged;
        }

        private void OnUpdateStatusChanged(object sender, System.EventArgs e)
        {
            // Only the derived flag is re-raised; the channel itself is left as is.
            NotifyOfPropertyChange(nameof(CanChangeCurrentUpdateChannel));
        }

        private bool SwitchToUnstableChannelQuestion()
        {
            var dialogViewModel = new DialogViewModel
            {
                Title = Resources.Update_SwitchToUnstableChannel_Title,
                Text = Resources.Update_SwitchToUnstableChannel_Desc,
                SubmitButtonName = Resources.Update_ChangeChannel,
                DiscardButtonName = Resources.Cancel
            };

            bool? dialogResult = _windowManager.ShowDialog(dialogViewModel);
            // Only an explicit true counts as consent; closing the dialog returns false.
            return dialogResult == true;
        }

        private readonly ISettingsService _settings;
        private readonly IUpdateService _updateService;
        private readonly IWindowManager _windowManager;

        private IUpdateChannel _currentUpdateChannel;
    }
}
