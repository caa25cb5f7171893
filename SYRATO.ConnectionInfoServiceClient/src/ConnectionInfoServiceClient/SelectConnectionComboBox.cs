/*
 * A combo box that refills itself with configured connections each time its list drops down. The
 * drop-down handler shows a loading placeholder and starts a background worker. The worker asks
 * the connection client for all connections, or only those of the DatabaseType set, and passes
 * back either the array or the caught exception. The completion handler then replaces the
 * placeholder with the connections, a "none configured" message, or an empty item plus a logged
 * and displayed error.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Common.Logging;
using SYRATO.ApplicationFoundation.Components.ConfigFileIo;
using SYRATO.ConnectionManager.Components.SyratoSqlConnectionStringBuilder;
using SYRATO.ConnectionManager.Contracts.DataContracts;

namespace SYRATO.ConnectionInfoServiceClient
{
    [DefaultProperty("DatabaseType")]
    public partial class SelectConnectionComboBox : ComboBox
    {
        [Category("SYRATO")]
        [Browsable(true)]
        public DatabaseType DatabaseType { get { return _databaseType ; } set { _databaseType = value; } }
        /// <summary>
        /// Invalid acts as "no filter", so DoWork requests every configured connection rather than
        /// one type.
        /// </summary>
        private DatabaseType _databaseType = DatabaseType.Invalid ;
        private readonly IConnectionClient _connectionClient ;
        private readonly BackgroundWorker _backgroundWorkerConnectionEnumerator ;
        #region Initialisieren + Befüllen

        //----------------------------------------------------------------------------------
        public SelectConnectionComboBox()
        {
            InitializeComponent();

            // One client is created per control and reused by every refresh.
            _connectionClient = new ConnectionClient(new CommunicationHelper(new ConfigFileIo()), new SyratoSqlConnectionStringBuilder());

            _backgroundWorkerConnectionEnumerator = new BackgroundWorker();
            _backgroundWorkerConnectionEnumerator.DoWork += backgroundWorkerConnectionEnumerator_DoWork;
            // RunWorkerCompleted is raised on the thread that started the worker, here the UI
            // thread, so it may modify Items directly.
            _backgroundWorkerConnectionEnumerator.RunWorkerCompleted += backgroundWorkerConnectionEnumerator_RunWorkerCompleted;
        }

        //----------------------------------------------------------------------------------
        private void backgroundWorkerConnectionEnumerator_DoWork(object sender, DoWorkEventArgs args)
        {
            try
            {
                // A non-Invalid type such as DatabaseType.X calls
                // GetConfiguredConnectionsByType(X); Invalid calls GetConfiguredConnections().
                args.Result = (DatabaseType != DatabaseType.Invalid) ? _connectionClient.GetConfiguredConnectionsByType(DatabaseType) : _connectionClient.GetConfiguredConnections();
            }
            catch (Exception ex)
            {
                // The exception becomes the result instead of propagating, so args.Error stays
                // null and the completed handler detects failure by the result's type.
                args.Result = ex;
            }
        }

        //----------------------------------------------------------------------------------
        private void backgroundWorkerConnectionEnumerator_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs args)
        {
            // Removes the loading placeholder added by the drop-down handler.
            Items.Clear();

            // Mitteilung in Listbox schreiben und ggf. dem Anwender zeigen
            if (args.Result is Exception exceptionResult)
            {
                Items.Add("");
                LogManager.GetLogger<SelectConnectionComboBox>().Error(m => m(exceptionResult.Message), exceptionResult);
                MessageBox.Show(exceptionResult.Message, @"Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // A result of any other type becomes null here and is reported like an empty list.
            ConfigIdentifier[] connections = args.Result as ConfigIdentifier[];
            if (connections == null || connections.Length == 0)
            {
                Items.Add(@"Keine konfigurierten Verbindungen");
            }
            else
            {
                Items.AddRange(((ConfigIdentifier[]) args.Result));
                // Items display their ConfigName and expose Identifier as the selected value.
                DisplayMember = "ConfigName";
                ValueMember = "Identifier";
            }
        }

        #endregion
        #region DropDown-Event
        private void SelectConnectionComboBox_DropDown(object sender, EventArgs e)
        {
            // Bereits asynchron die konfigurierten Verbindungen vom Connection-Service abrufen
            if (_backgroundWorkerConnectionEnumerator.IsBusy) return;
            // Reached only when no load is running, since calling RunWorkerAsync on a busy worker
            // throws InvalidOperationException.
            Items.Clear();
            Items.Add(@"Verbindungen werden abgerufen...");
            _backgroundWorkerConnectionEnumerator.RunWorkerAsync();
        }
        #endregion
    }
}
