using IBIS.Logging;
using MongoDB.Driver;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Windows.Forms;

namespace SmartReports
{
    /// <summary>
    /// Main window: the machines found in MongoDB, one Smartbinder each.
    /// </summary>
    public partial class Form1 : Form
    {
        private readonly Logger _log = new Logger();
        private readonly IMongoClient _client;
        private readonly List<Smartbinder> _binders = new List<Smartbinder>();

        public Form1()
        {
            InitializeComponent();
            _client = new MongoClient(ConfigurationManager.ConnectionStrings["MongoDB"].ConnectionString);
            machineList.DisplayMember = "DisplayName";
            foreach (var serial in new MachineDb(_client).KnownMachines())
            {
                AddMachine(new Smartbinder(_client, serial, _log));
            }
        }

        private void AddMachine(Smartbinder binder)
        {
            _binders.Add(binder);
            machineList.Items.Add(binder);
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            foreach (var binder in _binders)
            {
                binder.Online = false;
                binder.Shutdown();
            }
        }
    }
}
