/*
 * Hands view models to the presentation layer by resolving them from one shared Ninject kernel, in
 * two styles. Some properties ask the kernel on every read and keep nothing, so how long those
 * objects live depends on the kernel's bindings. Most types are held in a private static field
 * instead. A static XStatic getter fills that field on first read by calling CreateX, the instance
 * property of the same name forwards to that getter, and ClearX runs the object's Cleanup and
 * empties the field so the next read builds a new one. Because the fields are static, every
 * locator instance shares the same cached objects, and the static Cleanup method empties forty of
 * them in one fixed pass.
 */
using Ninject;
using ValmeVan.Domain.Helpers;
using ValmeVan.Presentation.ViewModel.Details;
using ValmeVan.Presentation.ViewModel.Editors;
using ValmeVan.Presentation.ViewModel.Other;
using ValmeVan.Presentation.ViewModel.Selectors;

namespace ValmeVan.Presentation.ViewModel {
    /// <summary>
    /// The class has no instance state. Every member reads either the static kernel or one of the
    /// static caches, so any number of locator objects hand out the same cached view models.
    /// </summary>
    public class ViewModelLocator {
        /// <summary>
        /// Read once, when the type is first used. If InjectionKernelHelper.Kernel is later pointed
        /// at another kernel, this class keeps the reference it captured. Whatever the Get calls
        /// below depend on must be available from that kernel before the first property here is
        /// read. A resolution failure surfaces as an exception from the getter that asked.
        /// </summary>
        private static readonly IKernel Kernel = InjectionKernelHelper.Kernel;

        /// <summary>
        /// Uncached: each read calls Kernel.Get again and the locator keeps no reference, so there
        /// is no Clear method for it. Whether two reads return the same object depends on the
        /// binding for PortalViewModel, not on this class.
        /// </summary>
        public PortalViewModel Portal {
            get { return Kernel.Get<PortalViewModel>(); }
        }

        /// <summary>
        /// Follows the same uncached pattern as Portal, so two bindings to this property cause two
        /// separate resolutions.
        /// </summary>
        public OlrrBookingControlViewModel OlrrBookingControl {
            get { return Kernel.Get<OlrrBookingControlViewModel>(); }
        }

        /// <summary>
        /// Also resolved on every read. Nothing here tracks or tears down what is returned, so the
        /// caller owns its lifetime.
        /// </summary>
        public InspectorHistoryQuestionsViewModel InspectorHistoryQuestions {
            get { return Kernel.Get<InspectorHistoryQuestionsViewModel>(); }
        }

        /// <summary>
        /// Uncached, like the properties above. Any state this dialog model holds lasts only as
        /// long as the caller keeps the reference.
        /// </summary>
        public BackupSetupDialogViewModel BackupSetupDialog {
            get { return Kernel.Get<BackupSetupDialogViewModel>(); }
        }

        /// <summary>
        /// Backing store for the shared notifications model. A null value means either that nothing
        /// was created yet or that ClearNotifications ran, and the getter treats both cases the
        /// same.
        /// </summary>
        private static NotificationsViewModel _notifications;
        /// <summary>
        /// Lazy getter: on the first read, or the first read after a clear, it calls
        /// CreateNotifications and then returns the field. Trace: the field is null, a read creates
        /// instance A and returns it, and a second read skips the branch and returns A again.
        /// </summary>
        public static NotificationsViewModel NotificationsStatic {
            get {
                if (_notifications == null) {
                    CreateNotifications();
                }
                return _notifications;
            }
        }

        /// <summary>
        /// Instance access to the same static cache. A binding through any locator object and code
        /// calling NotificationsStatic therefore get one shared object.
        /// </summary>
        public NotificationsViewModel Notifications {
            get {
                return NotificationsStatic;
            }
        }

        /// <summary>
        /// Calls Cleanup on the held instance before dropping the reference, so teardown runs while
        /// the object is still reachable. On an empty field it does nothing, so repeated calls are
        /// harmless. The static Cleanup method does not call this, so the notifications cache
        /// outlives that pass.
        /// </summary>
        public static void ClearNotifications() {	
            if (_notifications != null) {
                _notifications.Cleanup();
                _notifications = null;
            }
        }

        /// <summary>
        /// Assigns without checking the field first, unlike the guarded Create methods further
        /// down. Calling it while an instance is cached replaces the reference and never runs the
        /// old object's Cleanup, so call ClearNotifications first when a clean restart is wanted.
        /// If Kernel.Get throws, the field keeps its previous value.
        /// </summary>
        public static void CreateNotifications() {
            _notifications = Kernel.Get<NotificationsViewModel>();
        }

        /// <summary>
        /// Cached the same way as notifications. ClearDeleteHistoryDialog is one of the calls in
        /// the static Cleanup, so a full reset removes this instance.
        /// </summary>
        private static DeleteHistoryDialogViewModel _deleteHistoryDialog;
        /// <summary>
        /// Goes through CreateDeleteHistoryDialog only when the field is null. After a clear, the
        /// next read resolves a fresh object rather than reviving the old one.
        /// </summary>
        public static DeleteHistoryDialogViewModel DeleteHistoryDialogStatic {
            get {
                if (_deleteHistoryDialog == null) {
                    CreateDeleteHistoryDialog();
                }
                return _deleteHistoryDialog;
            }
        }

        public DeleteHistoryDialogViewModel DeleteHistoryDialog {
            get {
                return DeleteHistoryDialogStatic;
            }
        }

        /// <summary>
        /// Cleanup runs before the field is nulled. If Cleanup throws, the field still holds the
        /// instance and the next read returns it.
        /// </summary>
        public static void ClearDeleteHistoryDialog() {	
            if (_deleteHistoryDialog != null) {
                _deleteHistoryDialog.Cleanup();
                _deleteHistoryDialog = null;
            }
        }

        /// <summary>
        /// Unguarded, like CreateNotifications: a direct call always resolves again and overwrites
        /// whatever is cached.
        /// </summary>
        public static void CreateDeleteHistoryDialog() {
            _deleteHistoryDialog = Kernel.Get<DeleteHistoryDialogViewModel>();
        }

        /// <summary>
        /// Separate cache from the dialog above, with its own Clear and Create methods. Clearing
        /// one leaves the other in place.
        /// </summary>
        private static DeleteHistoryViewModel _deleteHistory;
        public static DeleteHistoryViewModel DeleteHistoryStatic {
            get {
                if (_deleteHistory == null) {
                    CreateDeleteHistory();
                }
                return _deleteHistory;
            }
        }

        public DeleteHistoryViewModel DeleteHistory {
            get {
                return DeleteHistoryStatic;
            }
        }

        /// <summary>
        /// The static Cleanup calls this right before ClearDeleteHistoryDialog, so this model's
        /// Cleanup runs first of the two.
        /// </summary>
        public static void ClearDeleteHistory() {	
            if (_deleteHistory != null) {
                _deleteHistory.Cleanup();
                _deleteHistory = null;
            }
        }

        /// <summary>
        /// Overwrites unconditionally. Two direct calls in a row leave only the second resolved
        /// object in the cache, and the first never gets Cleanup from here.
        /// </summary>
        public static void CreateDeleteHistory() {
            _deleteHistory = Kernel.Get<DeleteHistoryViewModel>();
        }

        /// <summary>
        /// The update-history pair uses the same lazy pattern, but neither of its Clear methods
        /// appears in the static Cleanup. These objects remain cached across that reset until
        /// ClearUpdateHistoryDialog or ClearUpdateHistory is called.
        /// </summary>
        private static UpdateHistoryDialogViewModel _updateHistoryDialog;
        public static UpdateHistoryDialogViewModel UpdateHistoryDialogStatic {
            get {
                if (_updateHistoryDialog == null) {
                    CreateUpdateHistoryDialog();
                }
                return _updateHistoryDialog;
            }
        }

        public UpdateHistoryDialogViewModel UpdateHistoryDialog {
            get {
                return UpdateHistoryDialogStatic;
            }
        }

        /// <summary>
        /// This is the only path in this class that runs Cleanup on the cached update-history
        /// dialog.
        /// </summary>
        public static void ClearUpdateHistoryDialog() {	
            if (_updateHistoryDialog != null) {
                _updateHistoryDialog.Cleanup();
                _updateHistoryDialog = null;
            }
        }

        /// <summary>
        /// Unconditional assignment, so a direct call replaces any live instance.
        /// </summary>
        public static void CreateUpdateHistoryDialog() {
            _updateHistoryDialog = Kernel.Get<UpdateHistoryDialogViewModel>();
        }

        /// <summary>
        /// Shared update-history model. It is kept until ClearUpdateHistory runs, because the
        /// static Cleanup skips it.
        /// </summary>
        private static UpdateHistoryViewModel _updateHistory;
        public static UpdateHistoryViewModel UpdateHistoryStatic {
            get {
                if (_updateHistory == null) {
                    CreateUpdateHistory();
                }
                return _updateHistory;
            }
        }

        public UpdateHistoryViewModel UpdateHistory {
            get {
                return UpdateHistoryStatic;
            }
        }

        /// <summary>
        /// The null check makes clearing an already empty cache a no-op. Calling this twice runs
        /// the model's Cleanup only once.
        /// </summary>
        public static void ClearUpdateHistory() {	
            if (_updateHistory != null) {
                _updateHistory.Cleanup();
                _updateHistory = null;
            }
        }

        /// <summary>
        /// Resolves and stores without checking the current value.
        /// </summary>
        public static void CreateUpdateHistory() {
            _updateHistory = Kernel.Get<UpdateHistoryViewModel>();
        }

        /// <summary>
        /// The add-history dialog cache is also left out of the static Cleanup. Only
        /// ClearAddHistoryDialog resets it.
        /// </summary>
        private static AddHistoryDialogViewModel _addHistoryDialog;
        /// <summary>
        /// First read creates the object, and later reads return the same one until it is cleared.
        /// </summary>
        public static AddHistoryDialogViewModel AddHistoryDialogStatic {
            get {
                if (_addHistoryDialog == null) {
                    CreateAddHistoryDialog();
                }
                return _addHistoryDialog;
            }
        }

        public AddHistoryDialogViewModel AddHistoryDialog {
            get {
                return AddHistoryDialogStatic;
            }
        }

        /// <summary>
        /// Cleanup is called on the object before the reference is dropped, so the model can
        /// release what it holds while the locator still points at it.
        /// </summary>
        public static void ClearAddHistoryDialog() {	
            if (_addHistoryDialog != null) {
                _addHistoryDialog.Cleanup();
                _addHistoryDialog = null;
            }
        }

        /// <summary>
        /// No guard: calling this directly discards the cached reference in favour of a newly
        /// resolved one.
        /// </summary>
        public static void CreateAddHistoryDialog() {
            _addHistoryDialog = Kernel.Get<AddHistoryDialogViewModel>();
        }

        /// <summary>
        /// Add-history model cache, also not reset by the static Cleanup.
        /// </summary>
        private static AddHistoryViewModel _addHistory;
        public static AddHistoryViewModel AddHistoryStatic {
            get {
                if (_addHistory == null) {
                    CreateAddHistory();
                }
                return _addHistory;
            }
        }

        public AddHistoryViewModel AddHistory {
            get {
                return AddHistoryStatic;
            }
        }

        /// <summary>
        /// Clear and then read: the field is nulled here, and the next AddHistoryStatic read calls
        /// CreateAddHistory for a new instance.
        /// </summary>
        public static void ClearAddHistory() {	
            if (_addHistory != null) {
                _addHistory.Cleanup();
                _addHistory = null;
            }
        }

        /// <summary>
        /// Overwrites the field on each call.
        /// </summary>
        public static void CreateAddHistory() {
            _addHistory = Kernel.Get<AddHistoryViewModel>();
        }

        /// <summary>
        /// Uncached and resolved per read. It sits apart from the cached NotificationsViewModel and
        /// shares nothing with it here.
        /// </summary>
        public MgoNotificationsViewModel MgoNotifications {
            get { return Kernel.Get<MgoNotificationsViewModel>(); }
        }

        /// <summary>
        /// Column-selection model cache. It is reset by the static Cleanup and follows the same
        /// lazy pattern.
        /// </summary>
        private static SelectColumnsViewModel _selectColumns;
        public static SelectColumnsViewModel SelectColumnsStatic {
            get {
                if (_selectColumns == null) {
                    CreateSelectColumns();
                }
                return _selectColumns;
            }
        }

        public SelectColumnsViewModel SelectColumns {
            get {
                return SelectColumnsStatic;
            }
        }

        public static void ClearSelectColumns() {	
            if (_selectColumns != null) {
                _selectColumns.Cleanup();
                _selectColumns = null;
            }
        }

        /// <summary>
        /// The last unguarded Create before the guarded ones. A direct call replaces any cached
        /// column selector.
        /// </summary>
        public static void CreateSelectColumns() {
            _selectColumns = Kernel.Get<SelectColumnsViewModel>();
        }

        /// <summary>
        /// From here the Create methods check the field themselves, so calling one directly while
        /// an instance exists leaves the cache untouched.
        /// </summary>
        private static SelectRslaStatusViewModel _selectRslaStatus;
        public static SelectRslaStatusViewModel SelectRslaStatusStatic {
            get {
                if (_selectRslaStatus == null) {
                    CreateSelectRslaStatus();
                }
                return _selectRslaStatus;
            }
        }

        public SelectRslaStatusViewModel SelectRslaStatus {
            get {
                return SelectRslaStatusStatic;
            }
        }

        public static void ClearSelectRslaStatus() {	
            if (_selectRslaStatus != null) {
                _selectRslaStatus.Cleanup();
                _selectRslaStatus = null;
            }
        }

        /// <summary>
        /// The inner null check makes this idempotent. Trace: the first call stores instance A, and
        /// a second call finds A and returns without asking the kernel. It only resolves again
        /// after ClearSelectRslaStatus has set the field to null.
        /// </summary>
        public static void CreateSelectRslaStatus() {
            if (_selectRslaStatus == null) {
                _selectRslaStatus = Kernel.Get<SelectRslaStatusViewModel>();
            }
        }

        /// <summary>
        /// Date-and-number selector cache. The static Cleanup clears it.
        /// </summary>
        private static SelectDateAndNumberViewModel _selectDateAndNumber;
        public static SelectDateAndNumberViewModel SelectDateAndNumberStatic {
            get {
                if (_selectDateAndNumber == null) {
                    CreateSelectDateAndNumber();
                }
                return _selectDateAndNumber;
            }
        }

        public SelectDateAndNumberViewModel SelectDateAndNumber {
            get {
                return SelectDateAndNumberStatic;
            }
        }

        public static void ClearSelectDateAndNumber() {	
            if (_selectDateAndNumber != null) {
                _selectDateAndNumber.Cleanup();
                _selectDateAndNumber = null;
            }
        }

        /// <summary>
        /// Guarded, so the lazy getter and a direct call can't both replace an existing instance.
        /// </summary>
        public static void CreateSelectDateAndNumber() {
            if (_selectDateAndNumber == null) {
                _selectDateAndNumber = Kernel.Get<SelectDateAndNumberViewModel>();
            }
        }

        /// <summary>
        /// Date selector cache. It is cleared in the static Cleanup just before the date-and-number
        /// selector.
        /// </summary>
        private static SelectDateViewModel _selectDate;
        public static SelectDateViewModel SelectDateStatic {
            get {
                if (_selectDate == null) {
                    CreateSelectDate();
                }
                return _selectDate;
            }
        }

        public SelectDateViewModel SelectDate {
            get {
                return SelectDateStatic;
            }
        }

        public static void ClearSelectDate() {	
            if (_selectDate != null) {
                _selectDate.Cleanup();
                _selectDate = null;
            }
        }

        /// <summary>
        /// Like the other guarded Create methods, a repeated call is a no-op while an instance is
        /// cached.
        /// </summary>
        public static void CreateSelectDate() {
            if (_selectDate == null) {
                _selectDate = Kernel.Get<SelectDateViewModel>();
            }
        }

        /// <summary>
        /// The editor is resolved per read, while the list model below is cached. Two reads of this
        /// property are separate resolutions, but SecuredObjectGuns always returns the one cached
        /// list object.
        /// </summary>
        public EditSecuredObjectGunsViewModel EditSecuredObjectGuns {
            get { return Kernel.Get<EditSecuredObjectGunsViewModel>(); }
        }

        /// <summary>
        /// Shared list model for the same area as the uncached editor above.
        /// </summary>
        private static SecuredObjectGunsViewModel _securedObjectGuns;
        public static SecuredObjectGunsViewModel SecuredObjectGunsStatic {
            get {
                if (_securedObjectGuns == null) {
                    CreateSecuredObjectGuns();
                }
                return _securedObjectGuns;
            }
        }

        public SecuredObjectGunsViewModel SecuredObjectGuns {
            get {
                return SecuredObjectGunsStatic;
            }
        }

        public static void ClearSecuredObjectGuns() {	
            if (_securedObjectGuns != null) {
                _securedObjectGuns.Cleanup();
                _securedObjectGuns = null;
            }
        }

        /// <summary>
        /// Resolves only when the cache is empty.
        /// </summary>
        public static void CreateSecuredObjectGuns() {
            if (_securedObjectGuns == null) {
                _securedObjectGuns = Kernel.Get<SecuredObjectGunsViewModel>();
            }
        }

        /// <summary>
        /// Templates cache, cleared during the static Cleanup.
        /// </summary>
        private static TemplatesViewModel _templates;
        public static TemplatesViewModel TemplatesStatic {
            get {
                if (_templates == null) {
                    CreateTemplates();
                }
                return _templates;
            }
        }

        public TemplatesViewModel Templates {
            get {
                return TemplatesStatic;
            }
        }

        /// <summary>
        /// If the model's Cleanup throws, the field is not nulled, and the exception propagates to
        /// the caller, including out of the static Cleanup.
        /// </summary>
        public static void ClearTemplates() {	
            if (_templates != null) {
                _templates.Cleanup();
                _templates = null;
            }
        }

        public static void CreateTemplates() {
            if (_templates == null) {
                _templates = Kernel.Get<TemplatesViewModel>();
            }
        }

        /// <summary>
        /// The field name leaves out the Dialog suffix of its type, and so do the property and
        /// method names that go with it.
        /// </summary>
        private static SelectCreateWeaponRoomDialogViewModel _selectCreateWeaponRoom;
        public static SelectCreateWeaponRoomDialogViewModel SelectCreateWeaponRoomStatic {
            get {
                if (_selectCreateWeaponRoom == null) {
                    CreateSelectCreateWeaponRoom();
                }
                return _selectCreateWeaponRoom;
            }
        }

        public SelectCreateWeaponRoomDialogViewModel SelectCreateWeaponRoom {
            get {
                return SelectCreateWeaponRoomStatic;
            }
        }

        public static void ClearSelectCreateWeaponRoom() {	
            if (_selectCreateWeaponRoom != null) {
                _selectCreateWeaponRoom.Cleanup();
                _selectCreateWeaponRoom = null;
            }
        }

        /// <summary>
        /// Guarded resolve into _selectCreateWeaponRoom.
        /// </summary>
        public static void CreateSelectCreateWeaponRoom() {
            if (_selectCreateWeaponRoom == null) {
                _selectCreateWeaponRoom = Kernel.Get<SelectCreateWeaponRoomDialogViewModel>();
            }
        }

        /// <summary>
        /// Worker-management dialog cache, reset by the static Cleanup.
        /// </summary>
        private static ManageWorkersDialogViewModel _manageWorkersDialog;
        public static ManageWorkersDialogViewModel ManageWorkersDialogStatic {
            get {
                if (_manageWorkersDialog == null) {
                    CreateManageWorkersDialog();
                }
                return _manageWorkersDialog;
            }
        }

        public ManageWorkersDialogViewModel ManageWorkersDialog {
            get {
                return ManageWorkersDialogStatic;
            }
        }

        public static void ClearManageWorkersDialog() {	
            if (_manageWorkersDialog != null) {
                _manageWorkersDialog.Cleanup();
                _manageWorkersDialog = null;
            }
        }

        public static void CreateManageWorkersDialog() {
            if (_manageWorkersDialog == null) {
                _manageWorkersDialog = Kernel.Get<ManageWorkersDialogViewModel>();
            }
        }

        /// <summary>
        /// Document-set dialog cache with the same lifecycle.
        /// </summary>
        private static DocSetDialogViewModel _docSetDialog;
        public static DocSetDialogViewModel DocSetDialogStatic {
            get {
                if (_docSetDialog == null) {
                    CreateDocSetDialog();
                }
                return _docSetDialog;
            }
        }

        public DocSetDialogViewModel DocSetDialog {
            get {
                return DocSetDialogStatic;
            }
        }

        public static void ClearDocSetDialog() {	
            if (_docSetDialog != null) {
                _docSetDialog.Cleanup();
                _docSetDialog = null;
            }
        }

        /// <summary>
        /// Calling this after the lazy getter has run does nothing, because the field is already
        /// set.
        /// </summary>
        public static void CreateDocSetDialog() {
            if (_docSetDialog == null) {
                _docSetDialog = Kernel.Get<DocSetDialogViewModel>();
            }
        }

        /// <summary>
        /// The payment editor is uncached and resolved on each read. The DocPaymentViewModel
        /// further down is cached separately.
        /// </summary>
        public EditDocPaymentViewModel EditDocPayment {
            get { return Kernel.Get<EditDocPaymentViewModel>(); }
        }

        /// <summary>
        /// Upload settings selector. The static Cleanup clears it, but it does not clear the
        /// load-settings selector that follows.
        /// </summary>
        private static SelectAipsOrujieUploadSettingsViewModel _selectAipsOrujieUploadSettings;
        public static SelectAipsOrujieUploadSettingsViewModel SelectAipsOrujieUploadSettingsStatic {
            get {
                if (_selectAipsOrujieUploadSettings == null) {
                    CreateSelectAipsOrujieUploadSettings();
                }
                return _selectAipsOrujieUploadSettings;
            }
        }

        public SelectAipsOrujieUploadSettingsViewModel SelectAipsOrujieUploadSettings {
            get {
                return SelectAipsOrujieUploadSettingsStatic;
            }
        }

        public static void ClearSelectAipsOrujieUploadSettings() {	
            if (_selectAipsOrujieUploadSettings != null) {
                _selectAipsOrujieUploadSettings.Cleanup();
                _selectAipsOrujieUploadSettings = null;
            }
        }

        public static void CreateSelectAipsOrujieUploadSettings() {
            if (_selectAipsOrujieUploadSettings == null) {
                _selectAipsOrujieUploadSettings = Kernel.Get<SelectAipsOrujieUploadSettingsViewModel>();
            }
        }

        /// <summary>
        /// The static Cleanup leaves this cache alone. A cached load-settings selector stays alive
        /// until ClearSelectAipsLoadSettings is called directly.
        /// </summary>
        private static SelectAipsLoadSettingsViewModel _selectAipsLoadSettings;
        public static SelectAipsLoadSettingsViewModel SelectAipsLoadSettingsStatic {
            get {
                if (_selectAipsLoadSettings == null) {
                    CreateSelectAipsLoadSettings();
                }
                return _selectAipsLoadSettings;
            }
        }

        public SelectAipsLoadSettingsViewModel SelectAipsLoadSettings {
            get {
                return SelectAipsLoadSettingsStatic;
            }
        }

        /// <summary>
        /// The only call in this class that runs Cleanup on the load-settings selector.
        /// </summary>
        public static void ClearSelectAipsLoadSettings() {	
            if (_selectAipsLoadSettings != null) {
                _selectAipsLoadSettings.Cleanup();
                _selectAipsLoadSettings = null;
            }
        }

        public static void CreateSelectAipsLoadSettings() {
            if (_selectAipsLoadSettings == null) {
                _selectAipsLoadSettings = Kernel.Get<SelectAipsLoadSettingsViewModel>();
            }
        }

        /// <summary>
        /// Period selector, also outside the static Cleanup. It persists across a full reset unless
        /// ClearSelectPeriod is called.
        /// </summary>
        private static SelectPeriodViewModel _selectPeriod;
        public static SelectPeriodViewModel SelectPeriodStatic {
            get {
                if (_selectPeriod == null) {
                    CreateSelectPeriod();
                }
                return _selectPeriod;
            }
        }

        public SelectPeriodViewModel SelectPeriod {
            get {
                return SelectPeriodStatic;
            }
        }

        /// <summary>
        /// The only path here that runs Cleanup on the period selector and empties its cache.
        /// </summary>
        public static void ClearSelectPeriod() {	
            if (_selectPeriod != null) {
                _selectPeriod.Cleanup();
                _selectPeriod = null;
            }
        }

        public static void CreateSelectPeriod() {
            if (_selectPeriod == null) {
                _selectPeriod = Kernel.Get<SelectPeriodViewModel>();
            }
        }

        /// <summary>
        /// File-for-action selector. The static Cleanup clears it right after the two history
        /// caches.
        /// </summary>
        private static SelectFileForActionViewModel _selectFileForAction;
        public static SelectFileForActionViewModel SelectFileForActionStatic {
            get {
                if (_selectFileForAction == null) {
                    CreateSelectFileForAction();
                }
                return _selectFileForAction;
            }
        }

        public SelectFileForActionViewModel SelectFileForAction {
            get {
                return SelectFileForActionStatic;
            }
        }

        public static void ClearSelectFileForAction() {	
            if (_selectFileForAction != null) {
                _selectFileForAction.Cleanup();
                _selectFileForAction = null;
            }
        }

        public static void CreateSelectFileForAction() {
            if (_selectFileForAction == null) {
                _selectFileForAction = Kernel.Get<SelectFileForActionViewModel>();
            }
        }

        /// <summary>
        /// Cached payment list model, distinct from the per-read EditDocPayment resolution above.
        /// </summary>
        private static DocPaymentViewModel _docPayment;
        public static DocPaymentViewModel DocPaymentStatic {
            get {
                if (_docPayment == null) {
                    CreateDocPayment();
                }
                return _docPayment;
            }
        }

        public DocPaymentViewModel DocPayment {
            get {
                return DocPaymentStatic;
            }
        }

        public static void ClearDocPayment() {	
            if (_docPayment != null) {
                _docPayment.Cleanup();
                _docPayment = null;
            }
        }

        public static void CreateDocPayment() {
            if (_docPayment == null) {
                _docPayment = Kernel.Get<DocPaymentViewModel>();
            }
        }

        /// <summary>
        /// Service-type dialog cache, reset by the static Cleanup.
        /// </summary>
        private static SelectServiceTypeDialogViewModel _selectServiceTypeDialog;
        public static SelectServiceTypeDialogViewModel SelectServiceTypeDialogStatic {
            get {
                if (_selectServiceTypeDialog == null) {
                    CreateSelectServiceTypeDialog();
                }
                return _selectServiceTypeDialog;
            }
        }

        public SelectServiceTypeDialogViewModel SelectServiceTypeDialog {
            get {
                return SelectServiceTypeDialogStatic;
            }
        }

        public static void ClearSelectServiceTypeDialog() {	
            if (_selectServiceTypeDialog != null) {
                _selectServiceTypeDialog.Cleanup();
                _selectServiceTypeDialog = null;
            }
        }

        public static void CreateSelectServiceTypeDialog() {
            if (_selectServiceTypeDialog == null) {
                _selectServiceTypeDialog = Kernel.Get<SelectServiceTypeDialogViewModel>();
            }
        }

        /// <summary>
        /// The annotation editor and list are both resolved per read. Neither has a cache or a
        /// Clear method.
        /// </summary>
        public EditAnnotationsViewModel EditAnnotations {
            get { return Kernel.Get<EditAnnotationsViewModel>(); }
        }

        /// <summary>
        /// A second read resolves again, so the object returned can differ between reads depending
        /// on its binding.
        /// </summary>
        public AnnotationsViewModel Annotations {
            get { return Kernel.Get<AnnotationsViewModel>(); }
        }

        /// <summary>
        /// Hint dialog cache. Each ClearHintDialog followed by a read yields a freshly resolved
        /// object.
        /// </summary>
        private static HintDialogViewModel _hintDialog;
        public static HintDialogViewModel HintDialogStatic {
            get {
                if (_hintDialog == null) {
                    CreateHintDialog();
                }
                return _hintDialog;
            }
        }

        public HintDialogViewModel HintDialog {
            get {
                return HintDialogStatic;
            }
        }

        public static void ClearHintDialog() {	
            if (_hintDialog != null) {
                _hintDialog.Cleanup();
                _hintDialog = null;
            }
        }

        public static void CreateHintDialog() {
            if (_hintDialog == null) {
                _hintDialog = Kernel.Get<HintDialogViewModel>();
            }
        }

        /// <summary>
        /// Cached dialog for the sale direction, cleared by the static Cleanup.
        /// </summary>
        private static DirectionForSaleDialogViewModel _directionForSaleDialog;
        public static DirectionForSaleDialogViewModel DirectionForSaleDialogStatic {
            get {
                if (_directionForSaleDialog == null) {
                    CreateDirectionForSaleDialog();
                }
                return _directionForSaleDialog;
            }
        }

        public DirectionForSaleDialogViewModel DirectionForSaleDialog {
            get {
                return DirectionForSaleDialogStatic;
            }
        }

        public static void ClearDirectionForSaleDialog() {	
            if (_directionForSaleDialog != null) {
                _directionForSaleDialog.Cleanup();
                _directionForSaleDialog = null;
            }
        }

        public static void CreateDirectionForSaleDialog() {
            if (_directionForSaleDialog == null) {
                _directionForSaleDialog = Kernel.Get<DirectionForSaleDialogViewModel>();
            }
        }

        /// <summary>
        /// Shared clients list model. Every locator instance returns this same object until
        /// ClearClients runs.
        /// </summary>
        private static ClientsViewModel _clients;
        public static ClientsViewModel ClientsStatic {
            get {
                if (_clients == null) {
                    CreateClients();
                }
                return _clients;
            }
        }

        public ClientsViewModel Clients {
            get {
                return ClientsStatic;
            }
        }

        public static void ClearClients() {	
            if (_clients != null) {
                _clients.Cleanup();
                _clients = null;
            }
        }

        /// <summary>
        /// Guarded, so a direct call made while the client list exists keeps the existing list.
        /// </summary>
        public static void CreateClients() {
            if (_clients == null) {
                _clients = Kernel.Get<ClientsViewModel>();
            }
        }

        /// <summary>
        /// Document list cache, also cleared by the static Cleanup.
        /// </summary>
        private static BellatorDocumentsViewModel _bellatorDocuments;
        public static BellatorDocumentsViewModel BellatorDocumentsStatic {
            get {
                if (_bellatorDocuments == null) {
                    CreateBellatorDocuments();
                }
                return _bellatorDocuments;
            }
        }

        public BellatorDocumentsViewModel BellatorDocuments {
            get {
                return BellatorDocumentsStatic;
            }
        }

        public static void ClearBellatorDocuments() {	
            if (_bellatorDocuments != null) {
                _bellatorDocuments.Cleanup();
                _bellatorDocuments = null;
            }
        }

        public static void CreateBellatorDocuments() {
            if (_bellatorDocuments == null) {
                _bellatorDocuments = Kernel.Get<BellatorDocumentsViewModel>();
            }
        }

        /// <summary>
        /// Uncached: services are resolved on every read.
        /// </summary>
        public ServicesViewModel Services {
            get { return Kernel.Get<ServicesViewModel>(); }
        }

        /// <summary>
        /// Protocol selector cache.
        /// </summary>
        private static SelectProtocolViewModel _selectProtocol;
        public static SelectProtocolViewModel SelectProtocolStatic {
            get {
                if (_selectProtocol == null) {
                    CreateSelectProtocol();
                }
                return _selectProtocol;
            }
        }

        public SelectProtocolViewModel SelectProtocol {
            get {
                return SelectProtocolStatic;
            }
        }

        public static void ClearSelectProtocol() {	
            if (_selectProtocol != null) {
                _selectProtocol.Cleanup();
                _selectProtocol = null;
            }
        }

        public static void CreateSelectProtocol() {
            if (_selectProtocol == null) {
                _selectProtocol = Kernel.Get<SelectProtocolViewModel>();
            }
        }

        /// <summary>
        /// About model cache. It is cleared in the static Cleanup even though nothing else here
        /// depends on it.
        /// </summary>
        private static AboutViewModel _about;
        public static AboutViewModel AboutStatic {
            get {
                if (_about == null) {
                    CreateAbout();
                }
                return _about;
            }
        }

        public AboutViewModel About {
            get {
                return AboutStatic;
            }
        }

        public static void ClearAbout() {	
            if (_about != null) {
                _about.Cleanup();
                _about = null;
            }
        }

        public static void CreateAbout() {
            if (_about == null) {
                _about = Kernel.Get<AboutViewModel>();
            }
        }

        /// <summary>
        /// Selector for documents by type, cached and included in the static Cleanup.
        /// </summary>
        private static SelectDocumentsByTypeViewModel _selectDocumentsByType;
        public static SelectDocumentsByTypeViewModel SelectDocumentsByTypeStatic {
            get {
                if (_selectDocumentsByType == null) {
                    CreateSelectDocumentsByType();
                }
                return _selectDocumentsByType;
            }
        }

        public SelectDocumentsByTypeViewModel SelectDocumentsByType {
            get {
                return SelectDocumentsByTypeStatic;
            }
        }

        public static void ClearSelectDocumentsByType() {	
            if (_selectDocumentsByType != null) {
                _selectDocumentsByType.Cleanup();
                _selectDocumentsByType = null;
            }
        }

        public static void CreateSelectDocumentsByType() {
            if (_selectDocumentsByType == null) {
                _selectDocumentsByType = Kernel.Get<SelectDocumentsByTypeViewModel>();
            }
        }

        /// <summary>
        /// Organization documents list, cached with the same lifecycle.
        /// </summary>
        private static OrganizationDocumentsViewModel _organizationDocuments;
        public static OrganizationDocumentsViewModel OrganizationDocumentsStatic {
            get {
                if (_organizationDocuments == null) {
                    CreateOrganizationDocuments();
                }
                return _organizationDocuments;
            }
        }

        public OrganizationDocumentsViewModel OrganizationDocuments {
            get {
                return OrganizationDocumentsStatic;
            }
        }

        public static void ClearOrganizationDocuments() {	
            if (_organizationDocuments != null) {
                _organizationDocuments.Cleanup();
                _organizationDocuments = null;
            }
        }

        public static void CreateOrganizationDocuments() {
            if (_organizationDocuments == null) {
                _organizationDocuments = Kernel.Get<OrganizationDocumentsViewModel>();
            }
        }

        /// <summary>
        /// Address selector cache. The static Cleanup clears it right after the create-address
        /// dialog.
        /// </summary>
        private static SelectAddressViewModel _selectAddress;
        public static SelectAddressViewModel SelectAddressStatic {
            get {
                if (_selectAddress == null) {
                    CreateSelectAddress();
                }
                return _selectAddress;
            }
        }

        public SelectAddressViewModel SelectAddress {
            get {
                return SelectAddressStatic;
            }
        }

        public static void ClearSelectAddress() {	
            if (_selectAddress != null) {
                _selectAddress.Cleanup();
                _selectAddress = null;
            }
        }

        public static void CreateSelectAddress() {
            if (_selectAddress == null) {
                _selectAddress = Kernel.Get<SelectAddressViewModel>();
            }
        }

        /// <summary>
        /// The cache behind SelectCreateAddr. The type name carries a Dialog suffix that the
        /// members do not.
        /// </summary>
        private static SelectCreateAddrDialogViewModel _selectCreateAddr;
        public static SelectCreateAddrDialogViewModel SelectCreateAddrStatic {
            get {
                if (_selectCreateAddr == null) {
                    CreateSelectCreateAddr();
                }
                return _selectCreateAddr;
            }
        }

        public SelectCreateAddrDialogViewModel SelectCreateAddr {
            get {
                return SelectCreateAddrStatic;
            }
        }

        public static void ClearSelectCreateAddr() {	
            if (_selectCreateAddr != null) {
                _selectCreateAddr.Cleanup();
                _selectCreateAddr = null;
            }
        }

        public static void CreateSelectCreateAddr() {
            if (_selectCreateAddr == null) {
                _selectCreateAddr = Kernel.Get<SelectCreateAddrDialogViewModel>();
            }
        }

        /// <summary>
        /// Status-change model cache, reset by the static Cleanup.
        /// </summary>
        private static ChangeStatusViewModel _changeStatus;
        public static ChangeStatusViewModel ChangeStatusStatic {
            get {
                if (_changeStatus == null) {
                    CreateChangeStatus();
                }
                return _changeStatus;
            }
        }

        public ChangeStatusViewModel ChangeStatus {
            get {
                return ChangeStatusStatic;
            }
        }

        public static void ClearChangeStatus() {	
            if (_changeStatus != null) {
                _changeStatus.Cleanup();
                _changeStatus = null;
            }
        }

        public static void CreateChangeStatus() {
            if (_changeStatus == null) {
                _changeStatus = Kernel.Get<ChangeStatusViewModel>();
            }
        }

        /// <summary>
        /// The service password model is cached but is not part of the static Cleanup. It keeps its
        /// instance across a full reset until ClearServicePassword is called.
        /// </summary>
        private static ServicePasswordViewModel _servicePassword;
        public static ServicePasswordViewModel ServicePasswordStatic {
            get {
                if (_servicePassword == null) {
                    CreateServicePassword();
                }
                return _servicePassword;
            }
        }

        public ServicePasswordViewModel ServicePassword {
            get {
                return ServicePasswordStatic;
            }
        }

        /// <summary>
        /// The only Clear that reaches the cached service password model.
        /// </summary>
        public static void ClearServicePassword() {	
            if (_servicePassword != null) {
                _servicePassword.Cleanup();
                _servicePassword = null;
            }
        }

        public static void CreateServicePassword() {
            if (_servicePassword == null) {
                _servicePassword = Kernel.Get<ServicePasswordViewModel>();
            }
        }

        /// <summary>
        /// Gun-type selector cache.
        /// </summary>
        private static SelectGunTypeViewModel _selectGunType;
        public static SelectGunTypeViewModel SelectGunTypeStatic {
            get {
                if (_selectGunType == null) {
                    CreateSelectGunType();
                }
                return _selectGunType;
            }
        }

        public SelectGunTypeViewModel SelectGunType {
            get {
                return SelectGunTypeStatic;
            }
        }

        public static void ClearSelectGunType() {	
            if (_selectGunType != null) {
                _selectGunType.Cleanup();
                _selectGunType = null;
            }
        }

        public static void CreateSelectGunType() {
            if (_selectGunType == null) {
                _selectGunType = Kernel.Get<SelectGunTypeViewModel>();
            }
        }

        /// <summary>
        /// The secured-object type selector is uncached and resolved per read, unlike the
        /// neighbouring selectors.
        /// </summary>
        public SelectSecuredObjTypeViewModel SelectSecuredObjType {
            get { return Kernel.Get<SelectSecuredObjTypeViewModel>(); }
        }

        /// <summary>
        /// Create-document dialog cache. The static Cleanup clears it just after the print dialog.
        /// </summary>
        private static SelectCreateDocDialogViewModel _selectCreateDocDialog;
        public static SelectCreateDocDialogViewModel SelectCreateDocDialogStatic {
            get {
                if (_selectCreateDocDialog == null) {
                    CreateSelectCreateDocDialog();
                }
                return _selectCreateDocDialog;
            }
        }

        public SelectCreateDocDialogViewModel SelectCreateDocDialog {
            get {
                return SelectCreateDocDialogStatic;
            }
        }

        public static void ClearSelectCreateDocDialog() {	
            if (_selectCreateDocDialog != null) {
                _selectCreateDocDialog.Cleanup();
                _selectCreateDocDialog = null;
            }
        }

        public static void CreateSelectCreateDocDialog() {
            if (_selectCreateDocDialog == null) {
                _selectCreateDocDialog = Kernel.Get<SelectCreateDocDialogViewModel>();
            }
        }

        /// <summary>
        /// Print-document dialog cache.
        /// </summary>
        private static SelectPrintDocDialogViewModel _selectPrintDocDialog;
        public static SelectPrintDocDialogViewModel SelectPrintDocDialogStatic {
            get {
                if (_selectPrintDocDialog == null) {
                    CreateSelectPrintDocDialog();
                }
                return _selectPrintDocDialog;
            }
        }

        public SelectPrintDocDialogViewModel SelectPrintDocDialog {
            get {
                return SelectPrintDocDialogStatic;
            }
        }

        public static void ClearSelectPrintDocDialog() {	
            if (_selectPrintDocDialog != null) {
                _selectPrintDocDialog.Cleanup();
                _selectPrintDocDialog = null;
            }
        }

        public static void CreateSelectPrintDocDialog() {
            if (_selectPrintDocDialog == null) {
                _selectPrintDocDialog = Kernel.Get<SelectPrintDocDialogViewModel>();
            }
        }

        /// <summary>
        /// From here through EditOrganizations, each property resolves from the kernel on every
        /// read and keeps nothing. Teardown of those objects is up to whoever holds them.
        /// </summary>
        public EditWeaponsViewModel EditWeapons {
            get { return Kernel.Get<EditWeaponsViewModel>(); }
        }

        /// <summary>
        /// Uncached, unlike the cached WeaponRoomsViewModel further down.
        /// </summary>
        public WeaponsViewModel Weapons {
            get { return Kernel.Get<WeaponsViewModel>(); }
        }

        public EditDocumentsViewModel EditDocuments {
            get { return Kernel.Get<EditDocumentsViewModel>(); }
        }

        public DocumentsViewModel Documents {
            get { return Kernel.Get<DocumentsViewModel>(); }
        }

        /// <summary>
        /// Address editor resolved per read. The SelectAddress cache is separate and unaffected.
        /// </summary>
        public EditAddressesViewModel EditAddresses {
            get { return Kernel.Get<EditAddressesViewModel>(); }
        }

        public AddressesViewModel Addresses {
            get { return Kernel.Get<AddressesViewModel>(); }
        }

        /// <summary>
        /// The founders editor is per read, while the founders list below is cached.
        /// </summary>
        public EditFoundersViewModel EditFounders {
            get { return Kernel.Get<EditFoundersViewModel>(); }
        }

        public EditWeaponRoomsViewModel EditWeaponRooms {
            get { return Kernel.Get<EditWeaponRoomsViewModel>(); }
        }

        public EditSecuredObjectsViewModel EditSecuredObjects {
            get { return Kernel.Get<EditSecuredObjectsViewModel>(); }
        }

        public EditSecuredObjectsOtherViewModel EditSecuredObjectsOther {
            get { return Kernel.Get<EditSecuredObjectsOtherViewModel>(); }
        }

        public EditEmployeesViewModel EditEmployees {
            get { return Kernel.Get<EditEmployeesViewModel>(); }
        }

        public EditOrganizationsViewModel EditOrganizations {
            get { return Kernel.Get<EditOrganizationsViewModel>(); }
        }

        /// <summary>
        /// Cached founders list, cleared by the static Cleanup.
        /// </summary>
        private static FoundersViewModel _founders;
        public static FoundersViewModel FoundersStatic {
            get {
                if (_founders == null) {
                    CreateFounders();
                }
                return _founders;
            }
        }

        public FoundersViewModel Founders {
            get {
                return FoundersStatic;
            }
        }

        public static void ClearFounders() {	
            if (_founders != null) {
                _founders.Cleanup();
                _founders = null;
            }
        }

        public static void CreateFounders() {
            if (_founders == null) {
                _founders = Kernel.Get<FoundersViewModel>();
            }
        }

        /// <summary>
        /// Cached weapon rooms list, cleared by the static Cleanup.
        /// </summary>
        private static WeaponRoomsViewModel _weaponRooms;
        public static WeaponRoomsViewModel WeaponRoomsStatic {
            get {
                if (_weaponRooms == null) {
                    CreateWeaponRooms();
                }
                return _weaponRooms;
            }
        }

        public WeaponRoomsViewModel WeaponRooms {
            get {
                return WeaponRoomsStatic;
            }
        }

        public static void ClearWeaponRooms() {	
            if (_weaponRooms != null) {
                _weaponRooms.Cleanup();
                _weaponRooms = null;
            }
        }

        public static void CreateWeaponRooms() {
            if (_weaponRooms == null) {
                _weaponRooms = Kernel.Get<WeaponRoomsViewModel>();
            }
        }

        /// <summary>
        /// Secured objects, their other variant and employees are resolved per read with no cache.
        /// </summary>
        public SecuredObjectsViewModel SecuredObjects {
            get { return Kernel.Get<SecuredObjectsViewModel>(); }
        }

        public SecuredObjectsOtherViewModel SecuredObjectsOther {
            get { return Kernel.Get<SecuredObjectsOtherViewModel>(); }
        }

        public EmployeesViewModel Employees {
            get { return Kernel.Get<EmployeesViewModel>(); }
        }

        /// <summary>
        /// Cached organizations list.
        /// </summary>
        private static OrganizationsViewModel _organizations;
        public static OrganizationsViewModel OrganizationsStatic {
            get {
                if (_organizations == null) {
                    CreateOrganizations();
                }
                return _organizations;
            }
        }

        public OrganizationsViewModel Organizations {
            get {
                return OrganizationsStatic;
            }
        }

        public static void ClearOrganizations() {	
            if (_organizations != null) {
                _organizations.Cleanup();
                _organizations = null;
            }
        }

        public static void CreateOrganizations() {
            if (_organizations == null) {
                _organizations = Kernel.Get<OrganizationsViewModel>();
            }
        }

        /// <summary>
        /// The same view model type backs both _bellatorTabs and _tabs. Each field has its own
        /// create and clear path, and whether the two hold different objects depends on how the
        /// kernel binds TabsViewModel. Clearing one runs Cleanup only on that field's instance.
        /// </summary>
        private static TabsViewModel _bellatorTabs;
        public static TabsViewModel BellatorTabsStatic {
            get {
                if (_bellatorTabs == null) {
                    CreateBellatorTabs();
                }
                return _bellatorTabs;
            }
        }

        public TabsViewModel BellatorTabs {
            get {
                return BellatorTabsStatic;
            }
        }

        /// <summary>
        /// The static Cleanup clears this tab set near its end, well after ClearTabs.
        /// </summary>
        public static void ClearBellatorTabs() {	
            if (_bellatorTabs != null) {
                _bellatorTabs.Cleanup();
                _bellatorTabs = null;
            }
        }

        public static void CreateBellatorTabs() {
            if (_bellatorTabs == null) {
                _bellatorTabs = Kernel.Get<TabsViewModel>();
            }
        }

        /// <summary>
        /// Second tab cache of the same type. The static Cleanup clears it early, fifth in its
        /// sequence.
        /// </summary>
        private static TabsViewModel _tabs;
        public static TabsViewModel TabsStatic {
            get {
                if (_tabs == null) {
                    CreateTabs();
                }
                return _tabs;
            }
        }

        public TabsViewModel Tabs {
            get {
                return TabsStatic;
            }
        }

        public static void ClearTabs() {	
            if (_tabs != null) {
                _tabs.Cleanup();
                _tabs = null;
            }
        }

        public static void CreateTabs() {
            if (_tabs == null) {
                _tabs = Kernel.Get<TabsViewModel>();
            }
        }

        /// <summary>
        /// Password-change model cache, reset by the static Cleanup.
        /// </summary>
        private static ChangePasswordViewModel _changePassword;
        public static ChangePasswordViewModel ChangePasswordStatic {
            get {
                if (_changePassword == null) {
                    CreateChangePassword();
                }
                return _changePassword;
            }
        }

        public ChangePasswordViewModel ChangePassword {
            get {
                return ChangePasswordStatic;
            }
        }

        public static void ClearChangePassword() {	
            if (_changePassword != null) {
                _changePassword.Cleanup();
                _changePassword = null;
            }
        }

        public static void CreateChangePassword() {
            if (_changePassword == null) {
                _changePassword = Kernel.Get<ChangePasswordViewModel>();
            }
        }

        /// <summary>
        /// The client editor is cached here, unlike most editors, which are resolved per read. It
        /// is also left out of the static Cleanup, so an edited client model persists until
        /// ClearEditClient runs.
        /// </summary>
        private static EditClientViewModel _editClient;
        public static EditClientViewModel EditClientStatic {
            get {
                if (_editClient == null) {
                    CreateEditClient();
                }
                return _editClient;
            }
        }

        public EditClientViewModel EditClient {
            get {
                return EditClientStatic;
            }
        }

        /// <summary>
        /// The only Clear in this class that resets the cached client editor.
        /// </summary>
        public static void ClearEditClient() {	
            if (_editClient != null) {
                _editClient.Cleanup();
                _editClient = null;
            }
        }

        public static void CreateEditClient() {
            if (_editClient == null) {
                _editClient = Kernel.Get<EditClientViewModel>();
            }
        }

        /// <summary>
        /// Workers list cache, also outside the static Cleanup. ClearWorkers is the only reset.
        /// </summary>
        private static WorkersViewModel _workers;
        public static WorkersViewModel WorkersStatic {
            get {
                if (_workers == null) {
                    CreateWorkers();
                }
                return _workers;
            }
        }

        public WorkersViewModel Workers {
            get {
                return WorkersStatic;
            }
        }

        /// <summary>
        /// The only way here to run Cleanup on the cached workers list.
        /// </summary>
        public static void ClearWorkers() {	
            if (_workers != null) {
                _workers.Cleanup();
                _workers = null;
            }
        }

        public static void CreateWorkers() {
            if (_workers == null) {
                _workers = Kernel.Get<WorkersViewModel>();
            }
        }

        /// <summary>
        /// Worker and division editors are resolved on every read.
        /// </summary>
        public EditWorkersViewModel EditWorkers {
            get { return Kernel.Get<EditWorkersViewModel>(); }
        }

        public EditBellatorDivisionsViewModel EditBellatorDivisions {
            get { return Kernel.Get<EditBellatorDivisionsViewModel>(); }
        }

        /// <summary>
        /// Cached divisions list. The static Cleanup clears it third, after the main and login
        /// models.
        /// </summary>
        private static BellatorDivisionsViewModel _bellatorDivisions;
        public static BellatorDivisionsViewModel BellatorDivisionsStatic {
            get {
                if (_bellatorDivisions == null) {
                    CreateBellatorDivisions();
                }
                return _bellatorDivisions;
            }
        }

        public BellatorDivisionsViewModel BellatorDivisions {
            get {
                return BellatorDivisionsStatic;
            }
        }

        public static void ClearBellatorDivisions() {	
            if (_bellatorDivisions != null) {
                _bellatorDivisions.Cleanup();
                _bellatorDivisions = null;
            }
        }

        public static void CreateBellatorDivisions() {
            if (_bellatorDivisions == null) {
                _bellatorDivisions = Kernel.Get<BellatorDivisionsViewModel>();
            }
        }

        /// <summary>
        /// Login model cache. The static Cleanup clears it second, right after the main model.
        /// </summary>
        private static LoginViewModel _login;
        public static LoginViewModel LoginStatic {
            get {
                if (_login == null) {
                    CreateLogin();
                }
                return _login;
            }
        }

        public LoginViewModel Login {
            get {
                return LoginStatic;
            }
        }

        public static void ClearLogin() {	
            if (_login != null) {
                _login.Cleanup();
                _login = null;
            }
        }

        public static void CreateLogin() {
            if (_login == null) {
                _login = Kernel.Get<LoginViewModel>();
            }
        }

        /// <summary>
        /// Main model cache. It is the first one cleared by the static Cleanup, so its Cleanup runs
        /// before any other cached model's.
        /// </summary>
        private static MainViewModel _main;
        public static MainViewModel MainStatic {
            get {
                if (_main == null) {
                    CreateMain();
                }
                return _main;
            }
        }

        public MainViewModel Main {
            get {
                return MainStatic;
            }
        }

        public static void ClearMain() {	
            if (_main != null) {
                _main.Cleanup();
                _main = null;
            }
        }

        public static void CreateMain() {
            if (_main == null) {
                _main = Kernel.Get<MainViewModel>();
            }
        }

        /// <summary>
        /// From here to ListNou the Create methods are unguarded again, like the early history
        /// caches.
        /// </summary>
        private static ListKliScansViewModel _listKliScans;
        public static ListKliScansViewModel ListKliScansStatic {
            get {
                if (_listKliScans == null) {
                    CreateListKliScans();
                }
                return _listKliScans;
            }
        }

        public ListKliScansViewModel ListKliScans {
            get {
                return ListKliScansStatic;
            }
        }

        public static void ClearListKliScans() {	
            if (_listKliScans != null) {
                _listKliScans.Cleanup();
                _listKliScans = null;
            }
        }

        /// <summary>
        /// A direct call always resolves again and overwrites. This cache is not reset by the
        /// static Cleanup either, so ClearListKliScans is its only teardown path.
        /// </summary>
        public static void CreateListKliScans() {
            _listKliScans = Kernel.Get<ListKliScansViewModel>();
        }

        /// <summary>
        /// Booking info cache, also outside the static Cleanup.
        /// </summary>
        private static ChopBookingInfoViewModel _chopBookingInfo;
        public static ChopBookingInfoViewModel ChopBookingInfoStatic {
            get {
                if (_chopBookingInfo == null) {
                    CreateChopBookingInfo();
                }
                return _chopBookingInfo;
            }
        }

        public ChopBookingInfoViewModel ChopBookingInfo {
            get {
                return ChopBookingInfoStatic;
            }
        }

        public static void ClearChopBookingInfo() {	
            if (_chopBookingInfo != null) {
                _chopBookingInfo.Cleanup();
                _chopBookingInfo = null;
            }
        }

        /// <summary>
        /// Unconditional: a second call replaces the cached booking info without running Cleanup on
        /// the first.
        /// </summary>
        public static void CreateChopBookingInfo() {
            _chopBookingInfo = Kernel.Get<ChopBookingInfoViewModel>();
        }

        /// <summary>
        /// This list cache is also skipped by the static Cleanup, unlike the related dialog and
        /// list caches that follow.
        /// </summary>
        private static ListNouInternetViewModel _listNouInternet;
        public static ListNouInternetViewModel ListNouInternetStatic {
            get {
                if (_listNouInternet == null) {
                    CreateListNouInternet();
                }
                return _listNouInternet;
            }
        }

        public ListNouInternetViewModel ListNouInternet {
            get {
                return ListNouInternetStatic;
            }
        }

        public static void ClearListNouInternet() {	
            if (_listNouInternet != null) {
                _listNouInternet.Cleanup();
                _listNouInternet = null;
            }
        }

        /// <summary>
        /// Always resolves and stores, even when a cached instance exists.
        /// </summary>
        public static void CreateListNouInternet() {
            _listNouInternet = Kernel.Get<ListNouInternetViewModel>();
        }

        /// <summary>
        /// The dialog cache is cleared by the static Cleanup just before ListNou.
        /// </summary>
        private static ListNouDialogViewModel _listNouDialog;
        public static ListNouDialogViewModel ListNouDialogStatic {
            get {
                if (_listNouDialog == null) {
                    CreateListNouDialog();
                }
                return _listNouDialog;
            }
        }

        public ListNouDialogViewModel ListNouDialog {
            get {
                return ListNouDialogStatic;
            }
        }

        public static void ClearListNouDialog() {	
            if (_listNouDialog != null) {
                _listNouDialog.Cleanup();
                _listNouDialog = null;
            }
        }

        /// <summary>
        /// Unguarded resolve. Clear first if the old dialog needs its Cleanup.
        /// </summary>
        public static void CreateListNouDialog() {
            _listNouDialog = Kernel.Get<ListNouDialogViewModel>();
        }

        /// <summary>
        /// The last cache cleared by the static Cleanup.
        /// </summary>
        private static ListNouViewModel _listNou;
        public static ListNouViewModel ListNouStatic {
            get {
                if (_listNou == null) {
                    CreateListNou();
                }
                return _listNou;
            }
        }

        public ListNouViewModel ListNou {
            get {
                return ListNouStatic;
            }
        }

        public static void ClearListNou() {	
            if (_listNou != null) {
                _listNou.Cleanup();
                _listNou = null;
            }
        }

        /// <summary>
        /// Overwrites without a null check.
        /// </summary>
        public static void CreateListNou() {
            _listNou = Kernel.Get<ListNouViewModel>();
        }

        /// <summary>
        /// Runs forty Clear methods in the order listed, each calling its model's Cleanup and
        /// nulling its field. Afterwards the matching Static getters resolve new instances on their
        /// next read. Notifications, the update and add history caches, load settings, period,
        /// service password, client editor, workers, ListKliScans, ChopBookingInfo and
        /// ListNouInternet are not in this list and keep their instances. If any model's Cleanup
        /// throws, the clears after it do not run. Calling this twice is harmless because each
        /// Clear skips an empty field.
        /// </summary>
        public static void Cleanup() {
            // Main goes first, so its Cleanup runs while every other cached model is still
            // present.
            ClearMain();
            ClearLogin();
            ClearBellatorDivisions();
            ClearChangePassword();
            // Clears _tabs here. The other TabsViewModel cache, _bellatorTabs, is cleared later in
            // this sequence.
            ClearTabs();
            ClearOrganizations();
            ClearWeaponRooms();
            ClearFounders();
            ClearSelectPrintDocDialog();
            ClearSelectCreateDocDialog();
            ClearSelectGunType();
            ClearChangeStatus();
            ClearSelectCreateAddr();
            ClearSelectAddress();
            ClearOrganizationDocuments();
            ClearSelectDocumentsByType();
            ClearAbout();
            ClearSelectProtocol();
            ClearBellatorDocuments();
            ClearClients();
            ClearDirectionForSaleDialog();
            ClearHintDialog();
            ClearSelectServiceTypeDialog();
            ClearDocPayment();
            ClearSelectAipsOrujieUploadSettings();
            ClearDocSetDialog();
            // The second tab cache, cleared separately from ClearTabs above.
            ClearBellatorTabs();
            ClearManageWorkersDialog();
            ClearSelectCreateWeaponRoom();
            ClearTemplates();
            ClearSecuredObjectGuns();
            ClearSelectDate();
            ClearSelectDateAndNumber();
            ClearSelectRslaStatus();
            ClearSelectColumns();
            // The delete-history model is cleared before its dialog.
            ClearDeleteHistory();
            ClearDeleteHistoryDialog();
            ClearSelectFileForAction();
            ClearListNouDialog();
            // Last call: afterwards every cache in this list is null and will rebuild lazily on
            // its next read.
            ClearListNou();
        }
    }
}
