using System.Linq;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using Newtonsoft.Json.Linq;
using ServerService.Tests;
using SYRATO.ConnectionInfoServiceShared.DataContracts;
using SYRATO.SELLEZO.ServerApp_.Controllers;
using SYRATO.SELLEZO.ServerApp_.Services;
using SYRATO.SELLEZO.ServerApp_.ViewModels;
using Xunit;

namespace ServerApp.Tests
{
    /// <summary>
    /// Jobs done in the browser whose answer the page script reads under its own names: checked through the
    /// controllers against the real ServerService.
    /// </summary>
    [Collection("Server")]
    public class BrowserJobTests
    {
        private readonly ServerAppToServerSvcClient _svc = new ServerAppToServerSvcClient();

        public BrowserJobTests(ServerFixture server)
        {
        }

        private static JToken Json(ActionResult result) => JToken.Parse(new JavaScriptSerializer().Serialize(((JsonResult)result).Data));

        [Fact]
        public void Saved_connections_come_back_in_the_tree_under_the_names_the_edit_form_reads()
        {
            using (var connections = new ConnectionsController(_svc))
            {
                Assert.True((bool)Json(connections.Save(new ConnectionInfoViewModel { Name = "Werkstatt-DB", ApplicationId = 196000, ConnectionType = Kind.Database,
                    Server = "127.0.0.1,1433", Database = "SELLEZO", Username = "sa", Password = "x" }))["Success"]);
                Assert.True((bool)Json(connections.Save(new ConnectionInfoViewModel { Name = "Kassen-Dienst", ApplicationId = 195000, ConnectionType = Kind.Service,
                    ServiceAddress = "net.tcp://127.0.0.1:31339/Kasse" }))["Success"]);
                try
                {
                    var tree = Json(connections.GetConnectionsForTree());
                    Assert.True((bool)tree["Success"]);
                    // bootstrap-treeview shows "text" and opens "nodes"; the edit form reads the node's own fields.
                    var nodes = tree["Object"].SelectMany(group => group["nodes"]).ToList();
                    var database = nodes.Single(n => (string)n["Name"] == "Werkstatt-DB");
                    Assert.StartsWith("Werkstatt-DB", (string)database["text"]);
                    Assert.Equal(new object[] { "127.0.0.1,1433", "SELLEZO", "sa", false, 1 },
                        new object[] { (string)database["Server"], (string)database["Database"], (string)database["Username"], (bool)database["IsWinAuth"], (int)database["ConnectionType"]["Kind"] });
                    Assert.Equal("net.tcp://127.0.0.1:31339/Kasse", (string)nodes.Single(n => (string)n["Name"] == "Kassen-Dienst")["ServiceAddress"]);
                }
                finally
                {
                    connections.DeleteConnection("Werkstatt-DB");
                    connections.DeleteConnection("Kassen-Dienst");
                }
            }
        }
    }
}
