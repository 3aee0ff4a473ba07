/*
 * Drives the shared behaviour of list views that show file-system elements: keyboard and
 * double-click actions, opening or revealing elements, copying names and paths, and deleting the
 * current selection. A view must first hand over its ListBox through OnListBoxLoaded, and derived
 * classes must set CollectionView before initialization, where weak handlers for its refresh flag,
 * its source and its own changes are attached; they are detached only when the screen closes. A
 * deletion passes from selection filtering and recycle-bin checks on the UI thread, through the
 * file-system call and the collector's bookkeeping off it, back to UI list cleanup and reselection
 * of a nearby item. IsDeletion is held true for the whole run, so a second request made meanwhile
 * returns empty.
 */
using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Dorrimex.Core;
using Dorrimex.Core.Notifications;
using Dorrimex.Enums;
using Dorrimex.Framework;
using Dorrimex.Framework.Extensions;
using Dorrimex.Framework.FileSystem;
using Dorrimex.Properties;
using Dorrimex.Services.Interfaces;
using Dorrimex.ViewModels.Utilities;
using Caliburn.Micro;

namespace Dorrimex.ViewModels.Content
{
	internal abstract class OperationalViewModel : Screen
	{
		/// <summary>
		/// Set by OnListBoxLoaded and read by the parameterless key, selection and delete entry
		/// points, so those do nothing useful before the view has loaded.
		/// </summary>
		protected ListBox ListBox;
		/// <summary>
		/// Last non-negative selected index, kept so a nearby item can be reselected after the
		/// selected items are removed.
		/// </summary>
		protected int LastGoodListBoxSelectedIndex;
		private readonly ISettingsService _settings;
		private readonly IWindowManager _windowManager;
		private readonly INotificationService _notificationService;

		private bool _hasSelectedItems;
		private bool _isDeletion;
		private bool _canExploreElement;

		/// <summary>
		/// One dialog instance is reused for every long deletion; it has no buttons and is closed
		/// only by OnLongOperationCompleted.
		/// </summary>
		private readonly DialogViewModel _longOperationDvm = new DialogViewModel
		{
			Title = Resources.LongOperation_Title,
			Text = Resources.LongOperation_Desc,
			HideSubmitButton = true,
			HideDiscardButton = true
		};

		/// <summary>
		/// When false, SelectCurrentListBoxItem leaves the list without a selection after a
		/// deletion.
		/// </summary>
		public bool ListBoxSelectionCrawlerEnabled { get; protected set; } = true;

		/// <summary>
		/// Leaves the services and Collector unset, so members that use them need the other
		/// constructor.
		/// </summary>
		protected OperationalViewModel()
		{
		}

		protected OperationalViewModel(
			IWindowManager windowManager,
			ICollector collector,
			ISettingsService settings,
			INotificationService notificationService)
		{
			_settings = settings;
			_windowManager = windowManager;
			_notificationService = notificationService;

			Collector = collector;
		}

		public ListCollectionViewEx CollectionView { get; protected set; }
		public bool HasSelectedItems
		{
			get => _hasSelectedItems;
			private set
			{
				if (value == _hasSelectedItems)
				{
					return;
				}

				_hasSelectedItems = value;
				NotifyOfPropertyChange();
			}
		}

		public bool IsDeletion
		{
			get => _isDeletion;
			private set
			{
				if (value == _isDeletion)
				{
					return;
				}

				_isDeletion = value;
				NotifyOfPropertyChange();
			}
		}

		protected ICollector Collector { get; }

		public bool CanExploreElement
		{
			get => _canExploreElement;
			protected set
			{
				if (value == _canExploreElement)
				{
					return;
				}

				_canExploreElement = value;
				NotifyOfPropertyChange();
			}
		}

		public void OnListBoxPreviewKeyDown(KeyEventArgs e, IList selectedItems)
		{
			// Items that are not ElementBase are dropped, so a mixed selection only acts on the
			// elements.
			var elements = selectedItems.OfType<ElementBase>().ToList();
			if (e.Key == Key.Back)
			{
				// Backspace is handled even with an empty selection, in which case null is passed.
				BackspaceKeyDown(elements.FirstOrDefault());
			}
			else if (elements.Any())
			{
				// Alt+Enter arrives as a system key, so it is detected through SystemKey rather
				// than Key, and opens the properties sheet.
				if (e.KeyboardDevice.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.Return)
				{
					ExploreElement(elements.First(), null);
				}
				else
				{
					switch (e.Key)
					{
						case Key.Return:
							EnterKeyDown(elements.First());
							break;
						case Key.F3:
							ExploreElement(elements.First(), false);
							break;
						case Key.Delete:
							// Only Shift alone makes the deletion permanent; Ctrl+Shift+Delete,
							// for example, still goes to the recycle bin.
							DelKeyDown(elements, e.KeyboardDevice.Modifiers != ModifierKeys.Shift);
							break;
					}
				}
			}
		}

		/// <summary>
		/// For the views, which hand over the key but not the list's selection: the selection is
		/// read from the list passed to OnListBoxLoaded.
		/// </summary>
		public void OnListBoxPreviewKeyDown(KeyEventArgs e)
		{
			OnListBoxPreviewKeyDown(e, ListBox.SelectedItems);
		}

		public async void DeleteElements()
		{
			// Reads the live keyboard state, so either Shift key held when the command runs means
			// permanent deletion.
			var permanently = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
			await DeleteElements(ListBox.SelectedItems, !permanently).ConfigureAwait(true);
		}

		public void ExploreElement(ElementBase element, bool? open)
		{
			// The null-conditional makes a null element fail the existence check too; nothing
			// opens while a deletion runs.
			if (IsDeletion || element?.CheckExistence() != true)
			{
				return;
			}

			try
			{
				// open selects the action: null shows the properties sheet, true opens or runs the
				// file, false reveals it in Explorer.
				if (open == null)
				{
					FileSystemHelper.ShowFileProperties(element.FullName);
					return;
				}

				if (open == true)
				{
					if (element.IsExecutable())
					{
						// Any setting other than Deny and Ask lets an executable start without a
						// prompt.
						switch (_settings.ExeRunAction)
						{
							case ExeRunAction.Deny:
								_notificationService.Notify(Resources.Exe_Notify_AllowToRun_Desc, Resources.Exe_Notify_AllowToRun_Title, NotificationType.Warning);
								return;
							case ExeRunAction.Ask:
								var isConfirmed = AskForStartExecutable(element.Name);
								if (isConfirmed != true)
								{
									return;
								}
								break;
						}
					}

					System.Diagnostics.Process.Start(element.FullName);
				}
				else
				{
					// The path is quoted so that a path with spaces stays one argument to the
					// select switch.
					System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + element.FullName + "\"");
				}
			}
			catch (Exception e)
			{
				// A Win32 error with this native code is dropped without a notification; every
				// other failure is reported.
				if (e is System.ComponentModel.Win32Exception { NativeErrorCode: 1155 })
				{
					return;
				}

				_notificationService.Notify(e);
			}
		}

		public void CopyAsName(ElementBase element)
		{
			AppHelper.CopyTextToClipboard(element.Name);
		}

		public void CopyAsPath(ElementBase element)
		{
			// The path is copied inside double quotes.
			AppHelper.CopyTextToClipboard("\"" + element.FullName + "\"");
		}

		public virtual void OnListBoxLoaded(ListBox listBox)
		{
			ListBox = listBox;
		}

		/// <summary>
		/// For the views, as OnListBoxPreviewKeyDown(KeyEventArgs) is.
		/// </summary>
		public void OnListBoxSelectionChanged()
		{
			if (ListBox != null)
			{
				OnListBoxSelectionChanged(ListBox.SelectedItems);
			}
		}

		public virtual void OnListBoxSelectionChanged(IList selectedItems)
		{
			// An index of -1 is not stored, so the last real position survives the deselection
			// that removing items causes.
			if (ListBox != null && ListBox.SelectedIndex != -1)
			{
				LastGoodListBoxSelectedIndex = ListBox.SelectedIndex;
			}

			HasSelectedItems = selectedItems.Count > 0;
			// Exploring needs exactly one selected item; zero or several disable it.
			CanExploreElement = selectedItems.Count == 1;
		}

		public virtual void DoubleClickElement(ElementBase element)
		{
			ExploreElement(element, true);
		}

		protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
		{
			await base.OnInitializeAsync(cancellationToken);
			// Weak event managers keep the view model from being held by the collection. The cast
			// requires CollectionView to be set and its source to implement
			// INotifyCollectionChanged, or initialization throws.
			PropertyChangedEventManager.AddHandler(CollectionView, OnCollectionViewRefreshChanged, nameof(CollectionView.IsRefreshing));
			CollectionChangedEventManager.AddHandler((INotifyCollectionChanged)CollectionView.SourceCollection, OnCollectionViewSourceChanged);
			CollectionChangedEventManager.AddHandler(CollectionView, OnCollectionViewChanged);
		}

		protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
		{
			await base.OnDeactivateAsync(close, cancellationToken);
			// Plain deactivation keeps the handlers so a reactivated screen still receives
			// changes.
			if (close)
			{
				PropertyChangedEventManager.RemoveHandler(CollectionView, OnCollectionViewRefreshChanged, nameof(CollectionView.IsRefreshing));
				CollectionChangedEventManager.RemoveHandler((INotifyCollectionChanged)CollectionView.SourceCollection, OnCollectionViewSourceChanged);
				CollectionChangedEventManager.RemoveHandler(CollectionView, OnCollectionViewChanged);
			}
		}

		protected virtual void OnCollectionViewChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
		}

		protected virtual void OnCollectionViewSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
		}

		protected virtual void OnCollectionViewRefreshChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		protected async Task<IEnumerable<ElementBase>> DeleteElements(IList selectedItems, bool toRecycleBin, bool includeNested = false)
		{
			// Guards against overlapping deletions and against deleting while the view is
			// rebuilding its items.
			if (IsDeletion || CollectionView.IsRefreshing)
			{
				return new List<ElementBase>(0);
			}

			IsDeletion = true;
			// May show dialogs; an empty result means the user cancelled or nothing qualified.
			var elements = SelectElementsToDelete(selectedItems.Cast<ElementBase>(), toRecycleBin).ToList();
			if (!elements.Any())
			{
				IsDeletion = false;
				return new List<ElementBase>(0);
			}

			var isLongOperationStarted = false;
			var needCheck = false;
			// A false result from the file-system call is passed on as needCheck for the collector
			// to use.
			needCheck = !FileSystemHelper.DeleteFile(elements.Select(e => e.FullName), toRecycleBin);
			ICollection<ElementBase> deletedElements = new List<ElementBase>(0);
			// The collector's removal runs off the UI thread; ReportProgress is passed with an 800
			// ms span and can only open the wait dialog once.
			await ActionExtensions.RunAsync(() => Collector.DeleteElements(elements, includeNested, needCheck, toRecycleBin, out deletedElements), TimeSpan.FromMilliseconds(800), () => { ReportProgress(); }).ConfigureAwait(true);
			if (!deletedElements.Any())
			{
				// A dialog opened for a deletion that removed nothing is closed as well.
				if (isLongOperationStarted)
				{
					OnUIThread(OnLongOperationCompleted);
				}
				IsDeletion = false;
				return new List<ElementBase>(0);
			}

			DeleteFromUi(deletedElements);
			// The view must finish refreshing first, otherwise SelectedIndex would still reflect
			// the removed items.
			await CollectionView.WaitForRefreshAsync().ConfigureAwait(true);
			SelectCurrentListBoxItem();
			if (isLongOperationStarted)
			{
				// Keeps the wait dialog visible one more second before closing it and restoring
				// focus.
				await Task.Delay(1000);
				OnUIThread(OnLongOperationCompleted);
				FocusSelectedListBoxItem();
			}

			IsDeletion = false;

			return deletedElements;

			void ReportProgress()
			{
				if (isLongOperationStarted)
				{
					return;
				}

				OnUIThread(() =>
				{
					// The flag is set on the UI thread, the same thread that later reads it after
					// the awaits.
					isLongOperationStarted = true;
					OnLongOperationStarted();
				});
			}
		}

		protected virtual void OnLongOperationStarted()
		{
			_windowManager.ShowDialog(_longOperationDvm);
		}

		protected virtual void OnLongOperationCompleted()
		{
			_longOperationDvm.TryCloseAsync(true);
		}

		protected void SelectCurrentListBoxItem()
		{
			OnUIThread(() =>
			{
				if (!ListBoxSelectionCrawlerEnabled || ListBox?.HasItems != true)
				{
					return;
				}

				// Steps back from the last good index until an item takes the selection. Example:
				// last index 5 with three items left; 5, 4 and 3 leave SelectedIndex at -1, so the
				// loop stops with index 2 selected.
				while (ListBox.SelectedIndex == -1 && LastGoodListBoxSelectedIndex > -1)
				{
					ListBox.SetCurrentValue(Selector.SelectedIndexProperty, LastGoodListBoxSelectedIndex);
					if (ListBox.SelectedIndex == -1)
					{
						LastGoodListBoxSelectedIndex--;
					}
					else
					{
						FocusSelectedListBoxItem();
					}
				}
			});
		}

		protected void FocusSelectedListBoxItem()
		{
			OnUIThread(() =>
			{
				if (ListBox?.SelectedItem == null)
				{
					return;
				}

				// Scrolling brings the item into view so its container can be generated when
				// virtualization is on.
				ListBox.ScrollIntoView(ListBox.SelectedItem);
				// Returns false when the container does not exist yet, which is when the generator
				// handler is needed.
				bool Focus()
				{
					if (ListBox.ItemContainerGenerator.ContainerFromItem(ListBox.SelectedItem) is ListBoxItem container)
					{
						return container.Focus();
					}

					return false;
				}

				// Focuses once containers are generated and then unsubscribes, so it fires a
				// single time.
				void OnItemContainerGeneratorOnStatusChanged(object s, EventArgs e)
				{
					if (s is ItemContainerGenerator { Status: GeneratorStatus.ContainersGenerated } generator)
					{
						Focus();
						generator.StatusChanged -= OnItemContainerGeneratorOnStatusChanged;
					}
				}

				if (!Focus())
				{
					ListBox.ItemContainerGenerator.StatusChanged += OnItemContainerGeneratorOnStatusChanged;
				}
			});
		}

		protected virtual void EnterKeyDown(ElementBase element)
		{
			ExploreElement(element, true);
		}

		protected virtual void BackspaceKeyDown(ElementBase element)
		{
		}

		protected virtual async void DelKeyDown(List<ElementBase> elements, bool toRecycleBin)
		{
			await DeleteElements(elements, toRecycleBin).ConfigureAwait(true);
		}

		private bool? AskForStartExecutable(string fileName)
		{
			var dvm = new DialogViewModel
			{
				Title = Resources.Exe_AllowToRun_Title,
				Text = string.Format(Resources.Exe_AllowToRun_Desc, fileName),
				SubmitButtonName = Resources.Exe_AllowToRun_Yes,
				DiscardButtonName = Resources.Cancel
			};

			return _windowManager.ShowDialog(dvm);
		}

		private IEnumerable<ElementBase> SelectElementsToDelete(IEnumerable<ElementBase> elements, bool toRecycleBin)
		{
			var elementsToDelete = new List<ElementBase>();
			// Runs on the UI thread because it may show dialogs; the captured list is replaced
			// rather than returned from inside.
			OnUIThread(() =>
			{
				var existExclusions = new List<ElementBase>();
				foreach (var element in elements)
				{
					// Added directly when the element no longer exists, or when it is not in
					// progress and is not a directory with exclusions; all others need the user's
					// decision.
					if (!element.Exists || (element.Status != OperationStatus.InProgress && !(element is DirectoryElement directory && directory.Exclusions.Any())))
					{
						elementsToDelete.Add(element);
					}
					else
					{
						existExclusions.Add(element);
					}
				}

				if (existExclusions.Any())
				{
					// Lists the held-back elements; the user's picks are merged with the direct
					// ones without duplicates.
					var evm = new ExtraItemsViewModel(_windowManager, Collector, existExclusions);
					bool? isDialogSubmitted = _windowManager.ShowDialog(evm);
					if (isDialogSubmitted != true)
					{
						// Cancelling the dialog cancels the whole deletion, including the elements
						// that needed no confirmation.
						elementsToDelete = new List<ElementBase>(0);
						return;
					}
					elementsToDelete = elementsToDelete.Union(evm.ElementsToDelete).ToList();
				}

				if (!CheckRecycleBinForDeletion(elementsToDelete, toRecycleBin))
				{
					elementsToDelete = new List<ElementBase>(0);
				}
			});

			return elementsToDelete;
		}

		private bool CheckRecycleBinForDeletion(IEnumerable<ElementBase> elements, bool toRecycleBin)
		{
			Collector.RecycleBin.Refresh();
			// Keyed by drive letter, so duplicate letters in Bins would make ToDictionary throw.
			Dictionary<string, RecycleBinInfo> bins = Collector.RecycleBin.Bins.ToDictionary(b => b.DriveLetter);
			bool displayConfirmation = RecycleBinInfo.DisplayConfirmation;
			// Sizes are summed per path root. Example: C:\a of 2 and C:\b of 3 give one entry for
			// C:\ with 5.
			Dictionary<string, long> driveSizes = elements.ToLookup(e => Path.GetPathRoot(e.FullName)).ToDictionary(le => le.Key, le => le.Sum(e => e.Size));

			// For a permanent deletion, if any drive's enabled bin has room for its share, no
			// further check is made.
			if (driveSizes.Where(d => bins.TryGetValue(d.Key, out RecycleBinInfo bin) && !bin.Disabled && (bin.AllocatedSize - bin.UsedSize) >= d.Value).Select(d => d.Key).ToList().Any() && !toRecycleBin)
			{
				return true;
			}

			// Drives whose bin is disabled would lose their files permanently; the user is asked
			// only when the system's own confirmation is off.
			List<string> disabledMounts = driveSizes.Where(d => bins.TryGetValue(d.Key, out RecycleBinInfo bin) && bin.Disabled).Select(d => d.Key).ToList();
			if (!displayConfirmation && disabledMounts.Any())
			{
				var dvm = new DialogViewModel
				{
					Title = Resources.RecycleBin_Disabled_DeletePermanently_Title,
					Text = Resources.RecycleBin_Disabled_DeletePermanently_Desc,
					SubmitButtonName = Resources.RecycleBin_Disabled_DeletePermanently_ProceedDelete,
					DiscardButtonName = Resources.Cancel
				};

				bool? isDialogSubmitted = _windowManager.ShowDialog(dvm);
				return isDialogSubmitted == true;
			}

			if (!toRecycleBin)
			{
				return true;
			}
			// Flags drives where the share fits the bin's allocation but not its free space.
			// Example: allocated 10, used 8, share 3: 3 is at most 10 and 2 is below 3, so the
			// warning applies.
			if (driveSizes.Where(d => bins.TryGetValue(d.Key, out RecycleBinInfo bin) && !bin.Disabled && ((d.Value <= bin.AllocatedSize) && ((bin.AllocatedSize - bin.UsedSize) < d.Value))).Select(d => d.Key).ToList().Any())
			{
				// With the system confirmation off and the warning wanted, a dialog asks;
				// otherwise only a notification is shown.
				if (!displayConfirmation && _settings.WarnRecycleBinSilentlyEmptied)
				{
					var dvm = new DialogViewModel
					{
						Title = Resources.RecycleBin_LowCapacity_Title,
						Text = Resources.RecycleBin_LowCapacity_Desc,
						SubmitButtonName = Resources.RecycleBin_LowCapacity_Move,
						DiscardButtonName = Resources.Cancel,
						CheckBoxContent = Resources.DontAskMeAgain,
						IsCheckBoxChecked = false,
						ShowCheckBox = true
					};

					bool? isDialogSubmitted = _windowManager.ShowDialog(dvm);
					if (isDialogSubmitted != true)
					{
						return false;
					}
					// Ticking the check box turns the warning off for later deletions.
					_settings.WarnRecycleBinSilentlyEmptied = !dvm.IsCheckBoxChecked;
				}
				else
				{
					_notificationService.Notify(Resources.RecycleBin_LowCapacity_Desc);
				}
			}

			return true;
		}

		private void DeleteFromUi(IEnumerable<ElementBase> deletedElements)
		{
			OnUIThread(() =>
			{
				// Top elements no longer present in AllElements are removed with notifications
				// paused, so the list raises no change event per removed item.
				var elementsToDelete = Collector.TopElements.Where(t => !Collector.AllElements.Contains(t)).ToList();
				Collector.TopElements.IsNotifying = false;
				Collector.TopElements.RemoveRange(elementsToDelete);
				Collector.TopElements.IsNotifying = true;
				Collector.ContentElements.Apply(elms => elms.RemoveRange(deletedElements));
				// A group left with one element or none is no longer a duplicate group and is
				// removed.
				var groupsToDelete = Collector.Duplicates.Where(d => d.Duplicates.Count <= 1).ToList();
				Collector.Duplicates.RemoveRange(groupsToDelete);
				if (elementsToDelete.Any())
				{
					// The top list is rebuilt to its configured size only when entries were
					// actually removed from it.
					Collector.RefreshTop(Collector.TopNumber);
				}

				// With every group gone the search result reads as having found no duplicates.
				if (groupsToDelete.Any())
				{
					Collector.DuplicatorState = Collector.Duplicates.Any() ? DuplicatorState.HasDuplicates : DuplicatorState.NoDuplicates;
				}

				// Refreshes the bin and disk totals after the collections have changed.
				Collector.RecycleBin.Refresh();
				Collector.Disk.Refresh();
				Collector.Disks.Refresh();
			});

			// Runs after the UI-thread refresh of the bin and disk totals that it depends on, and
			// synchronously, so no later deletion changes the elements while it walks them.
			Collector.RefreshPercents(false);
		}
	}
}
