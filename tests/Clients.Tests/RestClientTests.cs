using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SYRATO.AuthenticationClientRest.Components;
using SYRATO.OnlineLicenseServiceConfigReader_;
using SYRATO.PCSv2Clients.ApiClient;
using SYRATO.PCSv2Clients.ApiRestClient_;
using SYRATO.PCSv2Clients.SharedContracts;
using SYRATO.VvwApiClients.ApiClient;
using SYRATO.VvwApiClients.ApiRestClient;
using SYRATO.VvwApiClients.Contracts.DataContracts;
using Xunit;
using Wire = SYRATO.AuthenticationClientShared_.DataContracts;

namespace Clients.Tests
{
    public class RestClientTests
    {
        /// <summary>The remote API checks the AuthKey header as the servers do: bcrypt of shared secret + exact body.</summary>
        private static bool Signed(Call call, string secret) => BCrypt.Net.BCrypt.Verify(secret + call.Body, call.Headers["AuthKey"]);

        [Fact]
        public void PCSv2Client_ServesTheOlsConfigReader_LocalAddressWinsAndMissingKeyIsWritten()
        {
            var olsConfig = JsonConvert.SerializeObject(new { Prefix = "pre-", ServerAddress = "https://ols.test/" });
            using (var api = new LoopbackApi(c => c.Path == "/Api/GetAppConfiguration" && Signed(c, "<shared-secret>")
                       && (int) JObject.Parse(c.Body)["AppId"] == 182000
                       ? LoopbackApi.Ok(JsonConvert.SerializeObject(new AppConfiguration { AppId = 182000, Config = olsConfig }))
                       : Tuple.Create(403, "")))
            {
                var pcs = new PCSv2Client(new ApiRestClient(new SYRATO.PCSv2Clients.ApiRestClient_.ConfigAccess(TestConfig.Create("PCS_ServerAddress", api.BaseUri.ToString()))));

                // No OLS_ServerAddress key: the central value is used and an empty key is added to the program's config file.
                var programConfig = TestConfig.Create();
                var reader = new OnlineLicenseServiceConfigReader(pcs, programConfig);
                Assert.Equal(new Uri("https://ols.test/"), reader.ServerAddress);
                Assert.Equal("pre-", reader.PasswordPrefix);
                Assert.Contains("key=\"OLS_ServerAddress\" value=\"\"", System.IO.File.ReadAllText(programConfig.FilePath));

                var local = new OnlineLicenseServiceConfigReader(pcs, TestConfig.Create("OLS_ServerAddress", "http://127.0.0.1:1/ols/"));
                Assert.Equal(new Uri("http://127.0.0.1:1/ols/"), local.ServerAddress);
                Assert.Equal(1, api.Calls.Count);

                // Any other status than 200 is an exception.
                Assert.Throws<Exception>(() => pcs.GetCommonConfiguration("x"));
            }
        }

        [Fact]
        public void VvwClient_QueriesGoToQueryController_OthersToApiAdmin()
        {
            var id = Guid.NewGuid();
            using (var api = new LoopbackApi(c =>
                   {
                       if (!Signed(c, "<SHARED_SECRET>")) return Tuple.Create(401, "");
                       switch (c.Path)
                       {
                           case "/ApiAdmin/GetSoftware": return LoopbackApi.Ok(JsonConvert.SerializeObject(new[] { new Software { Id = id, Name = "KSA", Type = "Product" } }));
                           case "/ApiAdmin/GetProductReleases": return LoopbackApi.Ok(JsonConvert.SerializeObject(new[] { new ProductRelease { ProductId = JsonConvert.DeserializeObject<Guid>(c.Body), Version = "16.1" } }));
                           case "/Query/FindUpdates":
                               var param = JsonConvert.DeserializeObject<FindUpdatesParam>(c.Body);
                               return LoopbackApi.Ok(JsonConvert.SerializeObject(param.Products.Select(p => new ProductRelease { ProductId = p.SoftwareId, Version = "17.0" })));
                           default: return Tuple.Create(404, "");
                       }
                   }))
            {
                var client = new VvwClient(new VvwRestClient(new SYRATO.VvwApiClients.ApiRestClient.ConfigAccess(TestConfig.Create("VVW_ServerAddress", api.BaseUri.ToString()))));

                var software = client.GetSoftware().Single();
                Assert.Equal((id, "KSA", "Product"), (software.Id, software.Name, software.Type));
                Assert.Equal(id, client.GetProductReleases(id).Single().ProductId);
                var updates = client.FindUpdates(new FindUpdatesParam { Products = new[] { new ReleaseIdentifier(id, "16.1") } });
                Assert.Equal("17.0", updates.Single().Version);
                // A call without payload still sends a signed body (a fresh Guid).
                Assert.True(Guid.TryParse(JsonConvert.DeserializeObject<string>(api.Calls[0].Body), out _));
                Assert.Throws<Exception>(() => client.GetDependencies(new ReleaseIdentifier(id, "1")));
            }
        }

        private static string WcfJson<T>(T value)
        {
            using (var ms = new MemoryStream())
            {
                new DataContractJsonSerializer(typeof(T)).WriteObject(ms, value);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        [Fact]
        public void AuthenticationClientRest_ReadsTheWireContractOf003()
        {
            var userId = Guid.NewGuid();
            using (var api = new LoopbackApi(c =>
                   {
                       switch (c.Path)
                       {
                           case "/VerifyPassword":
                               var args = JObject.Parse(c.Body);
                               return LoopbackApi.Ok("{\"VerifyPasswordResult\":" + ((string) args["username"] == "anna" && (string) args["password"] == "geheim" ? "true" : "false") + "}");
                           case "/GetUserById":
                               var name = JsonConvert.DeserializeObject<string>(c.Body);
                               return LoopbackApi.Ok(name != "anna" ? "null" : WcfJson(new Wire.SyratoUser
                               {
                                   Id = userId, Username = name, LicensedProducts = new[] { 7 },
                                   JpsResourceKey = new Wire.JpsResourceKey { CompanyId = 1, ResourceId = 2 },
                                   Permissions = new List<Wire.SyratoUserPermission>(), RoleIds = new[] { userId }
                               }));
                           default: return Tuple.Create(500, "");
                       }
                   }))
            {
                var client = new AuthenticationClientRest(api.BaseUri);
                Assert.True(client.VerifyPassword("anna", "geheim"));
                Assert.False(client.VerifyPassword("anna", "falsch"));
                var user = client.GetUserById("anna");
                Assert.Equal((userId, 7, 2), (user.Id, user.LicensedProducts.Single(), user.JpsResourceKey.ResourceId));
                Assert.Null(client.GetUserById("bert"));
                Assert.Throws<Exception>(() => client.GetRoles());
            }
        }
    }
}
