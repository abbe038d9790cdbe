// The "Dashboard" scene, the admin tool the host starts by name: PlayFab accounts and roles (DashPlayFabManager, loaded
// by KoLoader) and the redeem-code portal, which edits the codes in title data on this machine's PlayFab title.
using System;
using System.Linq;
using PlayFab;
using Quavarel.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class DashboardScene
    {
        public const string Name = "Dashboard";

        public static void Build()
        {
            var scene = new SceneKit();

            // Accounts: email and password to register or log in, the email of an account to promote and its new role, the output.
            GameObject accounts = scene.CanvasRoot("Accounts");
            SceneKit.Add<KoLoader>(accounts);
            DashPlayFabManager dash = SceneKit.Add<DashPlayFabManager>(accounts);
            dash.titleID = PlayFabStandIn.TitleId;
            SceneKit.Wire(dash);
            var roles = (Dropdown)SceneKit.Get(dash, "actionRoleDropdown");
            roles.options.AddRange(Enum.GetNames(typeof(DashPlayFabManager.Roles)).Select(n => new Dropdown.OptionData { text = n }));
            SceneKit.ButtonNamed(accounts, "RegisterButton").onClick.AddListener(dash.Register);
            SceneKit.ButtonNamed(accounts, "LoginButton").onClick.AddListener(dash.Login);
            SceneKit.ButtonNamed(accounts, "RoleButton").onClick.AddListener(dash.RequestRole);
            SceneKit.ButtonNamed(accounts, "PromoteButton").onClick.AddListener(dash.PromoteUserToRole);

            // The codes: a row per code (the prefab), then the entry that adds a code.
            GameObject portalRoot = scene.CanvasRoot("RedeemCodes");
            RedeemCodePortal portal = SceneKit.Add<RedeemCodePortal>(portalRoot);
            SceneKit.Set(portal, "PlayFabTitle", PlayFabStandIn.TitleId);
            SceneKit.Set(portal, "PlayFabSecret", PlayFabStandIn.SecretKey);
            GameObject row = Resources.Load<GameObject>("Prefabs/UI/RedeemCodeEntry");
            SceneKit.Set(portal, "codePrefab", row);
            GameObject codes = SceneKit.Child(portalRoot, "Codes");
            SceneKit.Set(portal, "codeParent", codes.transform);
            GameObject adder = SceneKit.Place(row, codes);
            adder.name = "NewCode";
            RedeemCodeEntry entry = adder.GetComponent<RedeemCodeEntry>();
            entry.portal = portal;
            foreach (string field in new[] { "code", "hash", "item", "quantity" })
            {
                adder.transform.Find(field + "Input").name = "new" + char.ToUpperInvariant(field[0]) + field.Substring(1);
            }
            // Its one button applies the fields and adds them as a code; it has no row of its own to apply or remove.
            adder.transform.Find("ApplyButton").gameObject.SetActive(false);
            adder.transform.Find("RemoveButton").gameObject.SetActive(false);
            Button add = SceneKit.ButtonNamed(adder, "AddButton");
            add.onClick.AddListener(entry.Apply);
            add.onClick.AddListener(entry.AddToList);
            SceneKit.ButtonNamed(portalRoot, "DownloadButton").onClick.AddListener(portal.DownloadFromPlayFab);
            SceneKit.ButtonNamed(portalRoot, "UploadButton").onClick.AddListener(portal.UploadToPlayFab);

            scene.Done();
        }
    }
}
