// The online area of the scene: clans (DragonsUnionManager, its canvases, lists, chat and flags, the clan castle's
// flag), invites and the photonic dragon's spawn, news, the Christmas event (merchant island, tree, gifts) and
// BuildingMenu's online canvases. The pages they call are answered by stubs/GameServer when GAME_SERVER_URL is set.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    public static DragonsUnionManager dragonsUnionManager;
    public static FlagsManager flagsManager;
    public static InvitesManager invitesManager;
    public static NewsManager newsManager;
    public static ChristmasManager christmasManager;
    public static GameObject dragonsUnionCanvas, unionCanvas, noConnectionCanvas, chatSlider, newsCanvas, matchCanvas,
        inviteCanvas, photonicSpawn, merchantIsland, christmasTreeIsland;

    /// <summary>
    /// The order matters: BuildClanMenu creates dragonsUnionManager and noConnectionCanvas.
    /// BuildClanChat reads that manager, and BuildNews hands the same no-connection canvas to the
    /// news manager, so neither may run before BuildClanMenu.
    /// </summary>
    static partial void BuildOnline()
    {
        BuildFlags();
        BuildClanMenu();
        BuildClanChat();
        BuildInvites();
        BuildNews();
        BuildChristmas();
    }

    // ---- helpers (named for this area) ----

    static InputField OnlineField(string name, Transform parent)
    {
        // The input field sits on a fresh UI object under the parent. Callers keep the returned
        // field, not the object.
        return Ui(name, parent).AddComponent<InputField>();
    }

    /// <summary>A dropdown; its items are buttons named by the option texts (a click picks that option).</summary>
    static Dropdown OnlineDropdown(string name, Transform parent, IEnumerable<string> items, Action changed = null)
    {
        // Each item becomes a button child named by its text. The Dropdown's own options are not
        // filled here.
        var dropdown = Ui(name, parent).AddComponent<Dropdown>();
        foreach (string item in items)
        {
            // A local copy of the item, so each click closure keeps its own option text.
            string text = item;
            Btn(text, dropdown.transform, () =>
            {
                // Picks the option whose text equals this button's text. List.FindIndex yields -1
                // when no option text matches.
                dropdown.value = dropdown.options.FindIndex(o => o.text == text);
                // The callback runs after value is set, so it already sees the chosen option.
                if (changed != null) changed();
            });
        }
        return dropdown;
    }

    /// <summary>A UI prefab (its root a RectTransform, as the lists' items are).</summary>
    static GameObject OnlinePrefab(string name)
    {
        var prefab = Engine.Prefab(name);
        // The root gets a RectTransform, so instances laid out under a list's Content behave as UI
        // items.
        prefab.AddComponent<RectTransform>();
        return prefab;
    }

    static Transform OnlineScroll(string name, Transform parent)
    {
        var scroll = Ui(name, parent);
        scroll.AddComponent<ScrollRect>();
        // Builds Scroll/Viewport/Content and returns Content. Callers store it as the parent their
        // list items are spawned under, not the ScrollRect object.
        return Ui("Content", Ui("Viewport", scroll.transform).transform).transform;
    }

    // ---- flags ----

    static void BuildFlags()
    {
        flagsManager = Obj("FlagsManager").AddComponent<FlagsManager>();
        // One FlagType per Flag value, in enum order. A value named X gives the mesh and material
        // "XFlag" and the icon "XFlagIcon".
        foreach (Flag flag in Enum.GetValues(typeof(Flag)))
        {
            flagsManager.allFlags.Add(new FlagType
            {
                name = flag.ToString(),
                mesh = new Mesh { name = flag + "Flag" },
                material = new Material((Shader)null) { name = flag + "Flag" },
                icon = Icon(flag + "FlagIcon"),
            });
        }
    }

    // ---- the clan menu (the castle's canvas) ----

    static void BuildClanMenu()
    {
        dragonsUnionManager = Obj("DragonsUnionManager").AddComponent<DragonsUnionManager>();
        var m = dragonsUnionManager;
        foreach (BackColor color in Enum.GetValues(typeof(BackColor)))
            m.allColors.Add(new SpriteColor { color = color.ToString(), sprite = Icon(color + "Background") });
        string[] locations = Enum.GetNames(typeof(Location));
        string[] flags = Enum.GetNames(typeof(Flag));
        // The create and edit dropdowns leave out every color whose name contains "Premium", so
        // those colors exist in allColors but cannot be picked there.
        string[] colors = Enum.GetNames(typeof(BackColor)).Where(c => !c.Contains("Premium")).ToArray();

        noConnectionCanvas = Ui("NoConnectionCanvas", canvas, false);
        Label("Text", noConnectionCanvas.transform, "No connection");
        CloseButton(noConnectionCanvas);
        m.noConnectionCanvas = noConnectionCanvas;
        // One shared canvas: the union manager, buildingMenu and, later, the news manager all show
        // this same object.
        buildingMenu.noConnectionCanvas = noConnectionCanvas;

        // The castle's canvas is the clan menu: the donated dragon's box, the sections and the clan's own page.
        dragonsUnionCanvas = Ui("DragonsUnionCanvas", canvas, false);
        m.dragonsUnionCanvas = dragonsUnionCanvas;
        // The same canvas is both the manager's clan menu and the castle canvas buildingMenu
        // opens.
        buildingMenu.dragonsUnionCastleCanvas = dragonsUnionCanvas;
        var supplyBox = Ui("SupplyBox", dragonsUnionCanvas.transform, false);
        Ui("DragonImage", supplyBox.transform).AddComponent<Image>();
        Label("Dragon", supplyBox.transform);

        var sections = Ui("Sections", dragonsUnionCanvas.transform).transform;
        var myClan = Ui("MyClanSection", sections);
        Label("Text", myClan.transform, "Not in a Dragons Union");
        var search = Ui("SearchSection", sections, false);
        m.searchField = OnlineField("SearchField", search.transform);
        // SearchButton searches by the field's text; RandomButton refills the list with the random
        // clans instead.
        Btn("SearchButton", search.transform, () => m.SearchUnion());
        Btn("RandomButton", search.transform, () => m.SpawnUnionsButtons());
        m.unionsContent = OnlineScroll("Unions", search.transform);
        var top = Ui("TopSection", sections, false);
        m.topUnionsContent = OnlineScroll("TopUnions", top.transform);
        var create = Ui("CreateSection", sections, false);
        m.nameField = OnlineField("NameField", create.transform);
        m.bioField = OnlineField("BioField", create.transform);
        m.passwordField = OnlineField("PasswordField", create.transform);
        m.locationSelector = OnlineDropdown("LocationSelector", create.transform, locations);
        m.flagSelector = OnlineDropdown("FlagSelector", create.transform, flags);
        // Only the create form's color selector reports changes, through OnColorChange. The edit
        // form's selector has no callback.
        m.colorSelector = OnlineDropdown("ColorSelector", create.transform, colors, () => m.OnColorChange());
        m.unionBackground = Ui("Background", create.transform);
        m.unionBackground.AddComponent<Image>();
        Btn("CreateButton", create.transform, () => m.CreateDragonsUnion());

        // The tabs: each shows its section; My clan opens the clan's page, Search the random clans, Top the best.
        var tabs = Ui("Tabs", dragonsUnionCanvas.transform).transform;
        var all = new[] { myClan, search, top, create };
        // Turns on only the given section and turns the other three off. Each tab calls it before
        // the manager fills the section.
        Action<GameObject> show = section => { foreach (var s in all) s.SetActive(s == section); };
        Btn("MyClanTab", tabs, () => { show(myClan); m.OpenMyUnion(); });
        Btn("SearchTab", tabs, () => { show(search); m.SpawnUnionsButtons(); });
        Btn("TopTab", tabs, () => { show(top); m.SpawnTopUnions(); });
        Btn("CreateTab", tabs, () => show(create));
        CloseButton(dragonsUnionCanvas);

        // A clan's page (filled by OpenUnionCanvas): its button joins, or leaves one's own clan.
        unionCanvas = Ui("UnionCanvas", dragonsUnionCanvas.transform, false);
        m.unionCanvas = unionCanvas;
        // The page's labels are named by the values they show, so the page can be filled by child
        // name.
        foreach (var text in new[] { "Name", "Bio", "Location", "Owner", "Trophies", "Count" }) Label(text, unionCanvas.transform);
        Ui("Flag", unionCanvas.transform).AddComponent<Image>();
        Ui("Background", unionCanvas.transform).AddComponent<Image>();
        // This close button gets no action here.
        Btn("CloseButton", unionCanvas.transform);
        // Kept so the manager can show or hide editing on the page it opens.
        m.editButton = Btn("EditButton", unionCanvas.transform).gameObject;
        Label("Text", Btn("Button", unionCanvas.transform).transform);
        m.membersContent = OnlineScroll("Members", unionCanvas.transform);

        // Joining a clan with a password: the field stays child 0, out of the animated container.
        var password = AnimatedCanvas("PasswordCanvas", canvas, "PasswordField");
        // The field is found by name after AnimatedCanvas builds the canvas, then made an
        // InputField.
        password.transform.Find("PasswordField").gameObject.AddComponent<InputField>();
        // No handler is attached to this confirm button here.
        Btn("ConfirmButton", password.transform);
        CloseButton(password);
        m.passwordCanvas = password;

        var edit = Ui("EditCanvas", canvas, false);
        m.editorBioField = OnlineField("BioField", edit.transform);
        m.editorPasswordField = OnlineField("PasswordField", edit.transform);
        m.editorLocationSelector = OnlineDropdown("LocationSelector", edit.transform, locations);
        m.editorFlagSelector = OnlineDropdown("FlagSelector", edit.transform, flags);
        m.editorColorSelector = OnlineDropdown("ColorSelector", edit.transform, colors);
        // Applies the edit first, then hides the form.
        Btn("ConfirmButton", edit.transform, () => { m.Edit(); edit.SetActive(false); });
        CloseButton(edit);
        m.editCanvas = edit;

        var kick = AnimatedCanvas("KickCanvas", canvas);
        Label("Title", kick.transform);
        // Confirming runs Kick; this handler does not close the canvas.
        Btn("ConfirmButton", kick.transform, () => m.Kick());
        CloseButton(kick);
        m.kickCanvas = kick;

        // Shown to a player who was removed; it only carries a text and a close button.
        m.gotKickCanvas = Ui("GotKickCanvas", canvas, false);
        Label("Text", m.gotKickCanvas.transform, "You were removed from your Dragons Union");
        CloseButton(m.gotKickCanvas);

        var donate = AnimatedCanvas("DonateDragonCanvas", canvas);
        m.donateDragonsContent = OnlineScroll("Dragons", donate.transform);
        // Donates from the list filled under donateDragonsContent.
        Btn("DonateButton", donate.transform, () => m.DonateDragon());
        CloseButton(donate);
        m.donateDragonCanvas = donate;

        // The lists' prefabs.
        var unionButton = OnlinePrefab("UnionButton");
        unionButton.AddComponent<Image>();
        // The union and member prefabs carry Button components with no listeners here. The
        // top-union row has no Button and only shows text.
        unionButton.AddComponent<Button>();
        Label("Name", unionButton.transform);
        Ui("Image", unionButton.transform).AddComponent<Image>();
        m.unionButtonPrefab = unionButton;
        var member = OnlinePrefab("MemberButton");
        member.AddComponent<Image>();
        member.AddComponent<Button>();
        Label("Name", member.transform);
        Label("Level", member.transform);
        Label("Trophies", member.transform);
        Ui("Crown", member.transform).AddComponent<Image>();
        m.memberButtonPrefab = member;
        var topUnion = OnlinePrefab("TopUnion");
        Label("Name", topUnion.transform);
        Label("Trophies", topUnion.transform);
        m.topUnionPrefab = topUnion;
        m.donateDragonButtonPrefab = DragonButtonPrefab("DonateDragonButton");
    }

    // ---- the chat (a slider on the HUD) ----

    static void BuildClanChat()
    {
        // Reads the manager created by BuildClanMenu; it is null if that has not run.
        var m = dragonsUnionManager;
        // The chat slider lives on the HUD, not on the menu canvas, so it stays visible outside
        // the menus.
        chatSlider = Ui("ChatSlider", hudCanvas.transform);
        var slider = chatSlider.AddComponent<Animator>();
        // The cast requires Ui to give its object a RectTransform; a plain Transform would throw
        // InvalidCastException here.
        m.arrowImage = (RectTransform)Ui("Arrow", chatSlider.transform).transform;
        // The slider's own Animator is captured and handed to OpenChatSlider on each click.
        Btn("ChatButton", chatSlider.transform, () => m.OpenChatSlider(slider));
        var panel = Ui("Panel", chatSlider.transform).transform;
        // The no-connection panel is not stored in a manager field here, unlike the no-union and
        // chat panels.
        Label("Text", Ui("NoConnection", panel, false).transform, "No connection");
        m.noUnionChat = Ui("NoUnionChat", panel, false);
        Label("Text", m.noUnionChat.transform, "Join a Dragons Union to chat");
        var chat = Ui("UnionChat", panel, false);
        m.unionChat = chat;
        m.chatUnionName = Label("UnionName", chat.transform);
        m.messagesContent = OnlineScroll("Messages", chat.transform);
        var message = OnlineField("MessageField", chat.transform);
        // The closures hold the field itself, so the text sent is what the field holds at click
        // time.
        Btn("SendButton", chat.transform, () => m.SendMessage(message));
        var request = OnlineField("RequestField", chat.transform);
        var requestButton = Btn("RequestButton", chat.transform, () => m.SendRequest(request));
        // The request button carries a RequestButtonController on top of its click handler.
        requestButton.gameObject.AddComponent<RequestButtonController>();
        Btn("RefreshButton", chat.transform, () => m.RefreshChat());
        Btn("ClanBattleButton", chat.transform, () => m.SendBattle());
        m.antiInteraction = Ui("AntiInteraction", chat.transform).AddComponent<Image>();

        // Three message prefabs: a plain one (Name, Text), a battle one (Name, Button) and a
        // dragon request one (Name, Text, Button).
        var normal = OnlinePrefab("MessageButton");
        Label("Name", normal.transform);
        Label("Text", normal.transform);
        m.messageButtonPrefab = normal;
        var battle = OnlinePrefab("BattleMessageButton");
        Label("Name", battle.transform);
        Btn("Button", battle.transform);
        m.battleButtonPrefab = battle;
        var dragon = OnlinePrefab("RequestMessageButton");
        Label("Name", dragon.transform);
        Label("Text", dragon.transform);
        Btn("Button", dragon.transform);
        m.requestButtonPrefab = dragon;
    }

    // ---- invites and the photonic dragon ----

    static void BuildInvites()
    {
        invitesManager = Obj("InvitesManager").AddComponent<InvitesManager>();
        var im = invitesManager;

        // The invite canvas: the player's code, "I was invited" (opens the friend's code canvas) and close.
        inviteCanvas = AnimatedCanvas("InviteCanvas", canvas);
        Label("Code", inviteCanvas.transform);
        var invited = AnimatedCanvas("InvitedCanvas", canvas);
        im.codeField = OnlineField("CodeField", invited.transform);
        Btn("ConfirmButton", invited.transform, () => im.CompleteFriendInvite());
        CloseButton(invited);
        Btn("InvitedButton", inviteCanvas.transform, () => invited.SetActive(true));
        CloseButton(inviteCanvas);
        im.inviteCanvas = inviteCanvas;
        // The HUD button activates the canvas before OpenInviteCanvas runs, so the manager fills a
        // visible canvas.
        im.inviteButton = Btn("InviteButton", hudCanvas.transform, () => { inviteCanvas.SetActive(true); im.OpenInviteCanvas(); }).gameObject;

        // The photonic dragon waits on its spawn until it is tapped and moved to a habitat.
        photonicSpawn = Obj("PhotonicSpawn", null, false);
        // The spawn stands at (-120, 0, 160). Its 6-unit cube collider is what a tap has to hit.
        photonicSpawn.transform.position = new Vector3(-120, 0, 160);
        photonicSpawn.AddComponent<BoxCollider>().size = new Vector3(6, 6, 6);
        im.photonicSpawn = photonicSpawn;
    }

    // ---- news ----

    static void BuildNews()
    {
        newsManager = Obj("NewsManager").AddComponent<NewsManager>();
        var nm = newsManager;
        // The button asks CanOpenCanvas rather than opening the canvas, so the manager decides
        // whether news or the no-connection canvas shows.
        var newsButton = Btn("NewsButton", hudCanvas.transform, () => nm.CanOpenCanvas());
        // The new-news marker is a child of the news button, so it is positioned with it.
        nm.newNewsIcon = Ui("NewNewsIcon", newsButton.transform, false);
        nm.newNewsIcon.AddComponent<Image>();
        newsCanvas = Ui("NewsCanvas", canvas, false);
        nm.newsContent = OnlineScroll("News", newsCanvas.transform);
        // Follow opens a fixed web page through the manager's OpenURL.
        Btn("FollowButton", newsCanvas.transform, () => nm.OpenURL("https://news.example/"));
        CloseButton(newsCanvas);
        nm.newsCanvas = newsCanvas;
        nm.noConnectionCanvas = noConnectionCanvas;
        var item = OnlinePrefab("NewsItem");
        Label("Text", item.transform);
        Label("Date", item.transform);
        Ui("Image", item.transform).AddComponent<Image>();
        nm.newsPrefab = item;

        // The battle menu (the battle area's), which CanOpenBattleCanvas opens only when online.
        var battleMenu = canvas.Find("BattleMenuCanvas");
        // The battle area's canvas is reused when it already exists under canvas; otherwise one is
        // created with the same name, so matchCanvas is never null.
        matchCanvas = battleMenu != null ? battleMenu.gameObject : Ui("BattleMenuCanvas", canvas, false);
        nm.matchCanvas = matchCanvas;
    }

    // ---- the Christmas event: snow, the tree and its gifts, the merchant ----

    static void BuildChristmas()
    {
        christmasManager = Obj("ChristmasManager").AddComponent<ChristmasManager>();
        var cm = christmasManager;
        // The bypass is on only when the variable equals "1" exactly. An unset variable, or a
        // value such as "true", leaves it off.
        cm.christmasBypass = Environment.GetEnvironmentVariable("GAME_CHRISTMAS") == "1";
        cm.snowColor = Color.white;
        // A pale blue: red 0.8, green 0.9, blue 1, fully opaque.
        cm.iceColor = new Color(0.8f, 0.9f, 1f, 1f);
        // One named mesh and material per snowy part: big tree, tree, rock and trunk.
        cm.bigTreeSnow = new Mesh { name = "BigTreeSnow" };
        cm.treeSnow = new Mesh { name = "TreeSnow" };
        cm.rockSnow = new Mesh { name = "RockSnow" };
        cm.trunkSnow = new Mesh { name = "TrunkSnow" };
        cm.bigTreeMaterial = new Material((Shader)null) { name = "BigTreeSnow" };
        cm.treeMaterial = new Material((Shader)null) { name = "TreeSnow" };
        cm.rockMaterial = new Material((Shader)null) { name = "RockSnow" };
        cm.trunkMaterial = new Material((Shader)null) { name = "TrunkSnow" };

        merchantIsland = Obj("MerchantIsland");
        // The merchant island stands at (160, 0, -160), and the merchant 2 units above its centre
        // with a 6×4×6 box to be tapped.
        merchantIsland.transform.position = new Vector3(160, 0, -160);
        merchantIsland.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = "Grass_1" };
        var merchant = Obj("Merchant", merchantIsland.transform);
        merchant.transform.localPosition = new Vector3(0, 2, 0);
        merchant.AddComponent<BoxCollider>().size = new Vector3(6, 4, 6);
        cm.merchantIsland = merchantIsland.transform;
        var merchantCanvas = Ui("MerchantCanvas", canvas, false);
        // The offer button is stored for the Christmas manager; no handler is attached here.
        cm.offerButton = Btn("ChristmasOfferButton", merchantCanvas.transform).gameObject;
        CloseButton(merchantCanvas);
        buildingMenu.merchantCanvas = merchantCanvas;

        christmasTreeIsland = Obj("ChristmasTreeIsland", null, false);
        // The tree island sits 50 units from the merchant island along z, at (160, 0, -110).
        christmasTreeIsland.transform.position = new Vector3(160, 0, -110);
        var tree = Obj("ChristmasTree", christmasTreeIsland.transform);
        tree.AddComponent<BoxCollider>().size = new Vector3(8, 10, 8);
        // Four gifts named Gift1 to Gift4 and the SantaEgg hang under the tree.
        for (int i = 1; i <= 4; i++) Obj("Gift" + i, tree.transform, false);
        Obj("SantaEgg", tree.transform, false);
        cm.christmasTreeIsland = christmasTreeIsland;

        var treeCanvas = Ui("ChristmasTreeCanvas", canvas, false);
        // The argument picks the gift: 0 for coins, 1 for gems.
        Btn("SendCoinsButton", treeCanvas.transform, () => cm.SendGift(0));
        Btn("SendGemsButton", treeCanvas.transform, () => cm.SendGift(1));
        CloseButton(treeCanvas);
        cm.christmasTreeCanvas = treeCanvas;
        buildingMenu.christmasTreeCanvas = treeCanvas;
        cm.randomGiftCanvas = Ui("RandomGiftCanvas", canvas, false);
        // The random gift canvas has a Coins and a Gems child, each with its own text.
        Label("Text", Ui("Coins", cm.randomGiftCanvas.transform, false).transform, "5000 coins");
        Label("Text", Ui("Gems", cm.randomGiftCanvas.transform, false).transform, "10 gems");
        CloseButton(cm.randomGiftCanvas);

        // The snow paints every slot: each slot needs a renderer with a material.
        foreach (var slot in Engine.AllSceneGameObjects().Where(g => g.CompareTag("Slot")).ToList())
        {
            var renderer = slot.GetComponent<MeshRenderer>() ?? slot.AddComponent<MeshRenderer>();
            // An existing material is kept. Only a slot with a renderer but no material gets a new
            // "Grass_1" one.
            if (renderer.sharedMaterial == null) renderer.sharedMaterial = new Material((Shader)null) { name = "Grass_1" };
        }
    }
}
