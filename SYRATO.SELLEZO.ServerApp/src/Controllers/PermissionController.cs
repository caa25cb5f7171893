/*
 * An authorized MVC controller backs the role and permission admin page: it renders the Roles view
 * and answers POST calls with JSON. Each action runs inside TryExecute, turns string ids into
 * Guids, returns an error response when parsing fails, and otherwise passes the call to the
 * injected server service, wrapping any result in a success response. GetRolePermissions also
 * turns the flat list of role permissions into a nested tree. It splits each permission's dotted
 * Path into segments and groups them level by level, so the frontend gets nested nodes with
 * checkboxes.
 */
using SYRATO.SELLEZO.ServerApp_.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.SELLEZO.ServerApp_.Extensions;
using static SYRATO.SELLEZO.ServerApp_.Models.SharedControllerMethods;

namespace SYRATO.SELLEZO.ServerApp_.Controllers
{
    [Authorize]
    public class PermissionController : SyratoBaseController
    {
        /// <summary>
        /// Set only by the constructor and used by every JSON action; the controller keeps no other
        /// state between requests.
        /// </summary>
        private readonly IServerAppToServerSvc _serverAppToServerSvc;

        /// <summary>
        /// Shape of one node in the JSON tree sent to the frontend, so the lower-case property
        /// names are the JSON keys. Folder nodes have a null RolePermission; leaf nodes carry their
        /// permission and an empty nodes list.
        /// </summary>
        private class TreeNode
        {
            public string text { get; set; }
            public bool selectable { get; set; }
            public IEnumerable<TreeNode> nodes { get; set; }

            public RolePermissionDto RolePermission { get; set; }

            public bool hideCheckbox { get; set; }

            public TreeNodeState state { get; set; }
        }

        private class TreeNodeState
        {
            /// <summary>
            /// The @ escapes the C# keyword, so the JSON key is "checked".
            /// </summary>
            public bool @checked { get; set; }

            public bool disabled { get; set; }

            public bool selected { get; set; }

            /// <summary>
            /// Every node, folder or leaf, starts expanded unless a caller changes this.
            /// </summary>
            public bool expanded { get; set; } = true;
        }

        public PermissionController(IServerAppToServerSvc serverAppToServerSvc)
        {
            _serverAppToServerSvc = serverAppToServerSvc;
        }

        /// <summary>
        /// ViewBag.Role is set only for a non-blank role, so the view sees no value when the
        /// parameter is missing or whitespace.
        /// </summary>
        public ActionResult Roles(string role = "")
        {
            if (!string.IsNullOrWhiteSpace(role))
            {
                ViewBag.Role = role;
            }
            return View();
        }

        [HttpPost]
        public JsonResult GetRoles()
        {
            return TryExecute(() =>
            {
                var roles = _serverAppToServerSvc.GetRoles();
                return Json(JsonResponseFactory.SuccessResponse(roles));
            });
        }

        [HttpPost]
        public JsonResult GetUserRoles(string userId)
        {
            return TryExecute(() =>
            {
                // TryParse does not throw on a bad id, so a malformed value gives a normal JSON
                // error response with a German message and the service is never called. The
                // actions below that take string ids use the same pattern.
                var parseResult = Guid.TryParse(userId, out var parsedId);
                if (!parseResult)
                {
                    return Json(
                        JsonResponseFactory.ErrorResponse("Die übergebene UserId konnte nicht in eine GUID umgewandelt werden."));
                }

                var roles = _serverAppToServerSvc.GetUserRoles(parsedId);
                return Json(JsonResponseFactory.SuccessResponse(roles));
            });
        }

        [HttpPost]
        public JsonResult GetRoleUsers(string roleId)
        {
            return TryExecute(() =>
            {
                var parseResult = Guid.TryParse(roleId, out var parsedId);
                if (!parseResult)
                {
                    return Json(
                        JsonResponseFactory.ErrorResponse("Die übergebene RoleId konnte nicht in eine GUID umgewandelt werden."));
                }

                var roles = _serverAppToServerSvc.GetRoleUsers(parsedId);
                return Json(JsonResponseFactory.SuccessResponse(roles));
            });
        }

        [HttpPost]
        public ActionResult GetAddableUsers(string roleId)
        {
            return TryExecute(() =>
            {
                var parseResult = Guid.TryParse(roleId, out var parsedId);
                if (!parseResult)
                {
                    return Json(
                        JsonResponseFactory.ErrorResponse("Die übergebene RoleId konnte nicht in eine GUID umgewandelt werden."));
                }

                var roles = _serverAppToServerSvc.GetAddableUsers(parsedId);
                return Json(JsonResponseFactory.SuccessResponse(roles));
            });
        }

        /// <summary>
        /// Role and userIds come straight from model binding and are passed on without any checks
        /// here.
        /// </summary>
        [HttpPost]
        public ActionResult AddRoleUsers(RoleDto role, IEnumerable<Guid> userIds)
        {
            return TryExecute(() =>
            {
                _serverAppToServerSvc.AddRoleUsers(role, userIds);
                return Json(JsonResponseFactory.SuccessResponse());
            });
        }

        [HttpPost]
        public JsonResult GetAddableRoles(string userId)
        {
            return TryExecute(() =>
            {
                var parseResult = Guid.TryParse(userId, out var parsedId);
                if (!parseResult)
                {
                    return Json(
                        JsonResponseFactory.ErrorResponse("Die übergebene UserId konnte nicht in eine GUID umgewandelt werden."));
                }

                var roles = _serverAppToServerSvc.GetAddableRoles(parsedId);
                return Json(JsonResponseFactory.SuccessResponse(roles));
            });
        }

        [HttpPost]
        public JsonResult AddRole(string name)
        {
            return TryExecute(() =>
            {
                _serverAppToServerSvc.AddRole(name);
                return Json(JsonResponseFactory.SuccessResponse());
            });
        }

        [HttpPost]
        public ActionResult DeleteRole(string roleId)
        {
            return TryExecute(() =>
            {
                var parseResult = Guid.TryParse(roleId, out var parsedId);
                if (!parseResult)
                {
                    return Json(
                        JsonResponseFactory.ErrorResponse("Die übergebene RoleId konnte nicht in eine GUID umgewandelt werden."));
                }

                _serverAppToServerSvc.DeleteRole(parsedId);
                return Json(JsonResponseFactory.SuccessResponse());
            });
        }

        [HttpPost]
        public JsonResult AddUserRoles(string userId, IEnumerable<RoleDto> roles)
        {
            return TryExecute(() =>
            {
                var parseResult = Guid.TryParse(userId, out var parsedId);
                if (!parseResult)
                {
                    return Json(
                        JsonResponseFactory.ErrorResponse("Die übergebene UserId konnte nicht in eine GUID umgewandelt werden."));
                }

                _serverAppToServerSvc.AddUserRoles(parsedId, roles);
                return Json(JsonResponseFactory.SuccessResponse());
            });
        }

        [HttpPost]
        public JsonResult RemoveUserRole(string userId, RoleDto role)
        {
            return TryExecute(() =>
            {
                var parseResult = Guid.TryParse(userId, out var parsedId);
                if (!parseResult)
                {
                    return Json(
                        JsonResponseFactory.ErrorResponse("Die übergebene UserId konnte nicht in eine GUID umgewandelt werden."));
                }

                _serverAppToServerSvc.RemoveUserRole(parsedId, role);
                return Json(JsonResponseFactory.SuccessResponse());
            });
        }

        [HttpPost]
        public JsonResult GetApplications()
        {
            return TryExecute(() =>
            {
                var applications = _serverAppToServerSvc.GetApplications();
                return Json(JsonResponseFactory.SuccessResponse(applications));
            });
        }

        [HttpPost]
        public JsonResult UpdateRolePermissions(RoleDto role, ApplicationDto application,
            IEnumerable<RolePermissionDto> rolePermissions)
        {
            return TryExecute(() =>
            {
                // Reuses the bound collection when it is already an array and otherwise copies it
                // once, so the emptiness check and the service call read the same data.
                var permissions = rolePermissions as RolePermissionDto[] ?? rolePermissions.ToArray();

                // An empty permission list returns success without calling the service, so nothing
                // changes.
                if (!permissions.Any())
                {
                    return Json(JsonResponseFactory.SuccessResponse());
                }

                _serverAppToServerSvc.UpdateRolePermissions(role, application, permissions);
                return Json(JsonResponseFactory.SuccessResponse());
            });
        }
        /// <summary>
        /// Unlike the other actions, roleId is bound directly as a Guid, so there is no parse step
        /// or custom error message here.
        /// </summary>
        [HttpPost]
        public JsonResult ChangeRoleName(string newName, Guid roleId)
        {
            return TryExecute(() =>
            {
                _serverAppToServerSvc.ChangeRoleName(newName, roleId);
                return Json(JsonResponseFactory.SuccessResponse());
            });
        }

        [HttpPost]
        public JsonResult GetEffectiveUserPermissions(string userId)
        {
            return TryExecute(() =>
            {
                var parseResult = Guid.TryParse(userId, out var parsedId);
                if (!parseResult)
                {
                    return Json(
                        JsonResponseFactory.ErrorResponse("Die übergebene UserId konnte nicht in eine GUID umgewandelt werden."));
                }

                // ToArray runs the service's sequence once, before it is put into the response.
                var permissions = _serverAppToServerSvc.GetEffectiveUserPermissions(parsedId).ToArray();
                return Json(JsonResponseFactory.SuccessResponse(permissions));
            });
        }

        /// <summary>
        /// Repräsentiert ein Permissionpath-Array, getuplet mit einem <see cref="RolePermissionDto"/>
        /// </summary>
        private class SplitPathWithPermission
        {
            /// <summary>
            /// Pfad der Permission, wie er in Frontend erwartet wird. z.B.
            /// ApplicationPermissions.Users.AddUsersToRole = ["ApplicationPermissions","Users","AddUsersToRole"]
            /// WARNUNG: Hier ist der base-Name ("ApplicationPermissions") noch drin, welcher im Frontend nicht erwartet wird.
            /// </summary>
            public string[] Path { get; set; }
            /// <summary>
            /// Die dazugehörige RolePermissions der permission "Letztes" <see cref="Path"/>.
            /// Für in der push-Pop-Notation: Aktuelles Pop des <see cref="Path"/>-Stacks.
            /// </summary>
            public RolePermissionDto RolePermission { get; set; }
        }

        [HttpPost]
        public JsonResult GetRolePermissions(RoleDto role, ApplicationDto application)
        {
            return TryExecute(() =>
            {
                // Sorting by PermissionName sets the order of leaves among their siblings. GroupBy
                // keeps first-appearance order, so folder order follows the name of the first
                // permission in each folder.
                var rolePermissions = _serverAppToServerSvc.GetRolePermissions(role, application).OrderBy(x => x.PermissionName).ToArray();
                // Returns the top-level nodes. Their children are already built, because
                // GetTreeNodes returns arrays.
                var treeNodes = GetTree(rolePermissions);
                return Json(JsonResponseFactory.SuccessResponse(treeNodes));
            });
        }

        private IEnumerable<TreeNode> GetTree(RolePermissionDto[] rolePermissions)
        {
            // Permissions with a blank Path have no folder and become top-level leaves.
            var rootPermissions = rolePermissions.Where(x => string.IsNullOrWhiteSpace(x.Path)).Select(CreateTreeNode).ToArray();
            // Every other permission keeps its full dotted Path as segments. For example, Path
            // "A.B" becomes ["A","B"], which GetTreeNodes turns into folder A, then folder B, then
            // the leaf named after PermissionName.
            var parsedPermissionPaths =
                rolePermissions.Where(x => !string.IsNullOrWhiteSpace(x.Path)).Select(x => new SplitPathWithPermission
                {
                    Path = x.Path.Split('.').ToArray(),
                    RolePermission = x
                }).ToArray();

            var childNodes = GetTreeNodes(parsedPermissionPaths);

            // TreeNode does not override equality, so Union compares references and works as a
            // plain concatenation: blank-path leaves first, then the folder trees.
            return rootPermissions.Union(childNodes);
        }

        /// <summary>
        /// Induktionsfunktion zur rekursiven Überführung von <see cref="SplitPathWithPermission"/> in <see cref="TreeNode"/>
        /// </summary>
        /// <param name="splitPathWithPermissions"></param>
        /// <returns></returns>
        private IEnumerable<TreeNode> GetTreeNodes(IEnumerable<SplitPathWithPermission> splitPathWithPermissions)
        {
            // Copied to an array because the input is filtered twice, once for leaves and once for
            // groups.
            var permissions = splitPathWithPermissions as SplitPathWithPermission[]
                              ?? splitPathWithPermissions.ToArray();

            // An empty Path means all folder segments have been used up at this depth, so the
            // entry becomes a leaf here.
            var leafs = permissions.Where(pair => pair.Path.Length == 0)
                .Select(x => CreateTreeNode(x.RolePermission));

            // Entries that still have segments are grouped by their first segment, and each group
            // becomes one non-selectable folder node named after that segment. The folder's
            // children are built by calling GetTreeNodes again with that segment removed. Each
            // call removes one segment, so the recursion ends. For example, ["Users","Add"],
            // ["Users","Del"] and [] give one leaf plus a "Users" folder. Inside it, ["Add"] and
            // ["Del"] become folders "Add" and "Del", each holding one leaf.
            var nodesWithChildren = permissions.Where(permission => permission.Path.Length != 0)
                .GroupBy(g => g.Path.First(),
                    (k, v) =>
                    new TreeNode
                    {
                        RolePermission = null,
                        text = k,
                        nodes = GetTreeNodes(v.Select(p => new SplitPathWithPermission
                        {
                            RolePermission = p.RolePermission,
                            Path = p.Path.Skip(1).ToArray()
                        })),
                        selectable = false,
                        state = new TreeNodeState()
                    });

            // ToArray runs the lazy queries, including the recursive calls in the GroupBy
            // selector, exactly once. Without it, every enumeration during serialization would
            // build new node objects. Leaves come before folders at each level.
            return leafs.Union(nodesWithChildren).ToArray();
        }

        /// <summary>
        /// Builds a leaf: its text is the permission name, not a path segment, and its checkbox
        /// state comes from IsGranted. A null rolePermission would throw when these properties are
        /// read.
        /// </summary>
        private TreeNode CreateTreeNode(RolePermissionDto rolePermission) =>
            new TreeNode
            {
                RolePermission = rolePermission,
                selectable = false,
                state = new TreeNodeState
                {
                    @checked = rolePermission.IsGranted
                },
                text = rolePermission.PermissionName,
                nodes = Enumerable.Empty<TreeNode>()
            };
    }
}
