/*
 * Drives the clan ("Dragons Union") screens: creating, browsing, searching, joining, leaving,
 * editing and kicking, plus the clan chat, battle invites and dragon donations. Each server action
 * posts a WWWForm to a PHP script on the clan server. Reads either feed a coroutine that parses
 * the reply or fire and forget without waiting for an answer. The local player's clan id lives in
 * the PlayerPrefs key "Clan" ("" means no clan), and most flows read or clear that key. Member
 * edits always refetch the whole clan as JSON, change it locally and write the whole object back
 * through EditClan. The chat refreshes itself every three seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Analytics;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using System;
using System.Linq;
using Money;

public class DragonsUnionManager : MonoBehaviour
{
    #region canvas
    /// <summary>
    /// Dropdowns, fields and canvases wired in the Inspector; the editor* controls belong to the
    /// edit canvas and the others to the create form.
    /// </summary>
    [Header("Canvas")]
    public Dropdown locationSelector;
    public Dropdown flagSelector;
    public Dropdown colorSelector;
    public Dropdown editorLocationSelector;
    public Dropdown editorFlagSelector;
    public Dropdown editorColorSelector;
    public InputField editorBioField;
    public InputField editorPasswordField;
    public InputField nameField;
    public InputField bioField;
    public InputField passwordField;
    public InputField searchField;
    public Text chatUnionName;

    public GameObject dragonsUnionCanvas;
    public GameObject passwordCanvas;
    public GameObject unionBackground;
    public GameObject unionCanvas;
    public GameObject donateDragonCanvas;
    public GameObject editCanvas;
    public GameObject kickCanvas;
    public GameObject gotKickCanvas;
    public GameObject noConnectionCanvas;
    public Image antiInteraction;
    /// <summary>
    /// Maps a colour name, as stored in a union's color field and shown in the colour dropdowns, to
    /// the background sprite used for buttons and canvases.
    /// </summary>
    public List<SpriteColor> allColors = new List<SpriteColor>();
    #endregion

    #region contents

    public Transform unionsContent;
    public Transform membersContent;
    public Transform messagesContent;
    public Transform donateDragonsContent;
    public Transform topUnionsContent;

    public RectTransform arrowImage;
    public GameObject noUnionChat;
    public GameObject unionChat;
    public GameObject editButton;

    public GameObject unionButtonPrefab;
    public GameObject memberButtonPrefab;
    public GameObject messageButtonPrefab;
    public GameObject battleButtonPrefab;
    public GameObject requestButtonPrefab;
    public GameObject donateDragonButtonPrefab;
    public GameObject topUnionPrefab;
    #endregion
    private string myClan;

    /// <summary>
    /// Raw pipe-separated chat payload from the last refresh, kept so SpawnMessagesButtons can diff
    /// against the next payload and only add or destroy the messages that changed.
    /// </summary>
    private string lastData = "";
    /// <summary>
    /// Member name chosen in the kick dialog, read later by GetUnionBeforeKick after the clan data
    /// arrives.
    /// </summary>
    private string userToRemove;
    /// <summary>
    /// Name of the player whose dragon request is being answered; set when the donation UI opens
    /// and used when the donation is posted.
    /// </summary>
    private string requestUser;
    /// <summary>
    /// Set by Kick and cleared by OpenMyUnion, so a second kick dialog cannot open until the union
    /// view has been reloaded.
    /// </summary>
    private bool cantRemove = false;

    /// <summary>
    /// Shared generator for RandomString, used for new clan ids.
    /// </summary>
    private static System.Random random = new System.Random();
    /// <summary>
    /// Request button whose donation is in progress; DonateDragon disables it once the dragon is
    /// sent.
    /// </summary>
    private Button selectedButton;
    private Dragon selectedDragon;
    /// <summary>
    /// Last list of clans from a random fetch or a search, rebuilt into buttons by
    /// InstantiateUnionsButtons.
    /// </summary>
    private List<DragonsUnion> randomClans = new List<DragonsUnion>();


    /// <summary>
    /// Fills the create and edit dropdowns from the Location, Flag and BackColor enums so both sets
    /// share the same option indexes. If the player is already in a clan it checks membership, and
    /// it starts the chat loop and the donated-dragon check.
    /// </summary>
    private void Start()
    {
        foreach (Location location in Enum.GetValues(typeof(Location)))
        {
            List<string> options = new List<string> { location.ToString() };
            locationSelector.AddOptions(options);
            editorLocationSelector.AddOptions(options);
        }
        FlagsManager flagsManager = FindObjectOfType<FlagsManager>();
        // A flag gets an option only when FlagsManager has a FlagType with the same name;
        // otherwise an empty list is added and that enum value is skipped.
        foreach (Flag flag in Enum.GetValues(typeof(Flag)))
        {

            List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
            foreach (FlagType myFlag in flagsManager.allFlags)
            {
                if (flag.ToString() == myFlag.name)
                {
                    Dropdown.OptionData option = new Dropdown.OptionData { text = myFlag.name, image = myFlag.icon };
                    options.Add(option);
                    break;
                }

            }
            flagSelector.AddOptions(options);
            editorFlagSelector.AddOptions(options);
        }
        foreach (BackColor color in Enum.GetValues(typeof(BackColor)))
        {
            List<string> options = new List<string>();
            // Colours whose name contains "Premium" are left out, so those backgrounds cannot be
            // picked here.
            if (!color.ToString().Contains("Premium"))
            {
                options.Add(color.ToString());
            }
            colorSelector.AddOptions(options);
            editorColorSelector.AddOptions(options);
        }
        if (PlayerPrefs.GetString("Clan") != "")
        {
            StartCoroutine(GetName(PlayerPrefs.GetString("Clan")));
        }
        StartCoroutine(ChatRefresh(firstTime: true));
        StartCoroutine(GetDonatedDragon());

    }
    /// <summary>
    /// Waits three real-time seconds, so the loop is not affected by Time.timeScale, then fetches
    /// messages and starts a fresh copy of itself. The chat keeps polling for as long as this
    /// object runs, and only the first pass scrolls to the bottom.
    /// </summary>
    private IEnumerator ChatRefresh(bool firstTime)
    {
        yield return new WaitForSecondsRealtime(3f);
        StartCoroutine(GetAllMessages(PlayerPrefs.GetString("Clan"), firstTime));
        StartCoroutine(ChatRefresh(firstTime: false));
    }
    /// <summary>
    /// Clears the browse list right away and asks the server for 20 random clans; the buttons
    /// appear once GetClansInformation receives the reply.
    /// </summary>
    public void SpawnUnionsButtons()
    {
        foreach (Transform child in unionsContent)
        {
            Destroy(child.gameObject);
        }
        StartCoroutine(GetRandomClans(20));
    }

    public void SpawnTopUnions()
    {
        foreach (Transform child in topUnionsContent)
        {
            Destroy(child.gameObject);
        }
        StartCoroutine(GetTopClans(10));
    }

    /// <summary>
    /// Builds one button per clan in randomClans, skipping the player's own clan. The flag and
    /// background sprites are looked up by name, and clicking opens the clan in "join" mode.
    /// </summary>
    private void InstantiateUnionsButtons()
    {
        foreach (Transform child in unionsContent)
        {
            Destroy(child.gameObject);
        }
        foreach (DragonsUnion union in randomClans)
        {
            if (union.id != PlayerPrefs.GetString("Clan"))
            {
                GameObject unionButton = Instantiate(unionButtonPrefab, unionsContent);
                unionButton.transform.Find("Name").GetComponent<Text>().text = union.name;
                foreach (FlagType myFlag in FindObjectOfType<FlagsManager>().allFlags)
                {
                    if (union.icon == myFlag.name)
                    {
                        unionButton.transform.Find("Image").GetComponent<Image>().sprite = myFlag.icon;
                        break;
                    }
                }
                foreach (SpriteColor color in allColors)
                {
                    if (color.color == union.color)
                    {
                        unionButton.GetComponent<Image>().sprite = color.sprite;
                        break;
                    }
                }
                unionButton.GetComponent<Button>().onClick.AddListener(FindObjectOfType<SoundsManager>().PlayUIEffect);
                unionButton.GetComponent<Button>().onClick.AddListener(delegate
                {
                    OpenUnionCanvas(union, myClan: false);
                });
            }
        }
    }
    /// <summary>
    /// Fills the shared union canvas for one clan. myClan decides whether the main button reads
    /// Join or Leave, whether close also hides the whole union screen, and whether the owner can
    /// edit and kick. Listeners are removed before new ones are added, because the same canvas is
    /// reused for every clan.
    /// </summary>
    public void OpenUnionCanvas(DragonsUnion union, bool myClan)
    {
        unionCanvas.SetActive(value: true);
        Transform openunionCanvas = unionCanvas.transform;
        openunionCanvas.Find("Name").GetComponent<Text>().text = union.name;
        openunionCanvas.Find("Bio").GetComponent<Text>().text = union.bio;
        openunionCanvas.Find("Location").GetComponent<Text>().text = "Location: " + union.location;
        openunionCanvas.Find("Owner").GetComponent<Text>().text = "Owner: " + union.owner;
        // The edit button shows only when the local user owns the clan and the canvas is opened as
        // their own clan.
        if (union.owner == GetUsername() & myClan)
        {
            editButton.SetActive(true);
        }
        else
        {
            editButton.SetActive(false);
        }
        editButton.GetComponent<Button>().onClick.RemoveAllListeners();
        editButton.GetComponent<Button>().onClick.AddListener(delegate
        {
            OpenEditCanvas(union.bio, union.password, union.icon, union.color, union.location);
        });
        foreach (FlagType myFlag in FindObjectOfType<FlagsManager>().allFlags)
        {
            if (union.icon == myFlag.name)
            {
                openunionCanvas.Find("Flag").GetComponent<Image>().sprite = myFlag.icon;
            }
        }
        // The clan's trophy total is the sum over its members, e.g. members with 120, 80 and 0
        // trophies show "Trophies: 200".
        int totalTrofies = 0;
        int members = 0;
        foreach (Person person in union.members)
        {
            totalTrofies += person.trophies;
            members++;
        }
        openunionCanvas.Find("Trophies").GetComponent<Text>().text = "Trophies: " + totalTrofies;
        // 20 is the member cap, the same limit AddPerson checks.
        openunionCanvas.Find("Count").GetComponent<Text>().text = "Members: " + members + "/20";
        Sprite sprite = null;
        foreach (SpriteColor color in allColors)
        {
            // A clan with no stored colour falls back to "Normal" for its background. If no
            // SpriteColor matches, sprite stays null and the buttons below get no sprite.
            if (union.color == "" || union.color == null)
            {
                union.color = "Normal";
            }
            if (color.color == union.color)
            {
                openunionCanvas.Find("Background").GetComponent<Image>().sprite = color.sprite;
                sprite = color.sprite;
                break;
            }
        }
        openunionCanvas.Find("CloseButton").GetComponent<Image>().sprite = sprite;
        openunionCanvas.Find("EditButton").GetComponent<Image>().sprite = sprite;
        openunionCanvas.Find("CloseButton").GetComponent<Button>().onClick.RemoveAllListeners();
        openunionCanvas.Find("CloseButton").GetComponent<Button>().onClick.AddListener(FindObjectOfType<SoundsManager>().PlayUIEffect);
        if (myClan)
        {
            openunionCanvas.Find("CloseButton").GetComponent<Button>().onClick.AddListener(delegate
            {
                dragonsUnionCanvas.SetActive(value: false);
            });
        }
        openunionCanvas.Find("Button").GetComponent<Image>().sprite = sprite;
        openunionCanvas.Find("Button").GetComponent<Button>().onClick.RemoveAllListeners();
        if (!myClan)
        {
            openunionCanvas.Find("Button").GetChild(0).GetComponent<Text>().text = "Join";
            openunionCanvas.Find("Button").GetComponent<Button>().onClick.AddListener(delegate
            {
                PuplicJoinClan(union.id, union.password);
            });
        }
        else
        {
            openunionCanvas.Find("Button").GetChild(0).GetComponent<Text>().text = "Leave";
            openunionCanvas.Find("Button").GetComponent<Button>().onClick.AddListener(delegate
            {
                PublicLeaveClan(union.id);
            });
        }
        foreach (Transform child in membersContent)
        {
            Destroy(child.gameObject);
        }
        List<Person> sortedMembers = new List<Person>();
        sortedMembers.AddRange(union.members);
        // Sorts ascending by trophies, so the member with the fewest trophies is listed first.
        sortedMembers.Sort((Person x, Person y) => x.trophies.CompareTo(y.trophies));
        foreach (Person member in sortedMembers)
        {
            GameObject memberButton = Instantiate(memberButtonPrefab, membersContent);
            memberButton.transform.Find("Name").GetComponent<Text>().text = member.name;
            memberButton.transform.Find("Level").GetComponent<Text>().text = member.level.ToString();
            memberButton.transform.Find("Trophies").GetComponent<Text>().text = member.trophies.ToString();
            memberButton.GetComponent<Image>().sprite = sprite;
            // Only the owner, viewing their own clan, can tap another member to open the kick
            // dialog; their own row gets no listener.
            if ((member.name != GetUsername() && union.owner == GetUsername()) & myClan)
            {
                memberButton.GetComponent<Button>().onClick.AddListener(All.soundsManager.PlayUIEffect);
                memberButton.GetComponent<Button>().onClick.AddListener(delegate
                {
                    OpenKickCanvas(member.name, memberButton);
                });
            }
            // The crown icon stays visible only on the row whose name equals this literal and is
            // hidden on every other row.
            if (member.name != "CrownKeeper01")
            {
                memberButton.transform.Find("Crown").gameObject.SetActive(value: false);
            }
        }
    }

    /// <summary>
    /// Clears the kick lock and, if the player has a clan, fetches it and opens it in "my clan"
    /// mode.
    /// </summary>
    public void OpenMyUnion()
    {
        cantRemove = false;
        if (PlayerPrefs.GetString("Clan") != "")
        {
            StartCoroutine(GetData(PlayerPrefs.GetString("Clan"), myClan: true, leave: false));
        }
    }
    /// <summary>
    /// Previews the colour chosen in the create form by swapping the background sprite for the
    /// entry whose name matches the selected option text.
    /// </summary>
    public void OnColorChange()
    {
        string optionName = colorSelector.options[colorSelector.value].text;
        foreach (SpriteColor color in allColors)
        {
            if (color.color == optionName)
            {
                unionBackground.GetComponent<Image>().sprite = color.sprite;
                break;
            }
        }
    }


    /// <summary>
    /// Joining needs no current clan. A clan with a non-empty password first opens the password
    /// dialog, whose confirm listener is replaced each time so it points at this clan. An open clan
    /// is joined at once: the local Clan key is set, then the clan is fetched and AddPerson writes
    /// the player into it.
    /// </summary>
    public void PuplicJoinClan(string id, string password)
    {
        if (PlayerPrefs.GetString("Clan") == "")
        {
            if (password != "")
            {
                passwordCanvas.SetActive(value: true);
                passwordCanvas.transform.Find("ConfirmButton").GetComponent<Button>().onClick.RemoveAllListeners();
                passwordCanvas.transform.Find("ConfirmButton").GetComponent<Button>().onClick.AddListener(delegate
                {
                    JoinPassword(id, password);
                });
            }
            else
            {
                JoinClan(id);
                StartCoroutine(GetData(id, myClan: false, leave: false));
            }
        }
        else
        {
            FindObjectOfType<FloatingText>().Create("You are already in a clan");
        }
    }
    /// <summary>
    /// Compares the typed text with the clan's password that came with the clan data; a match
    /// closes the dialog and runs the same join path as an open clan.
    /// </summary>
    public void JoinPassword(string id, string password)
    {
        if (passwordCanvas.transform.Find("PasswordField").GetComponent<InputField>().text == password)
        {
            passwordCanvas.GetComponent<CanvasAnimator>().Close();
            JoinClan(id);
            StartCoroutine(GetData(id, myClan: false, leave: false));
        }
        else
        {
            FindObjectOfType<FloatingText>().Create("Wrong password");
        }
    }
    /// <summary>
    /// Fetches the clan with leave set, so GetClanInformation sends it to RemovePerson.
    /// </summary>
    public void PublicLeaveClan(string id)
    {
        StartCoroutine(GetData(id, myClan: false, leave: true));
    }
    /// <summary>
    /// Rejects empty input and input made only of spaces.
    /// </summary>
    public void SearchUnion()
    {
        if (searchField.text != "" && searchField.text.Replace(" ", "") != "")
        {
            StartCoroutine(GetSimiliarNameUnions(searchField.text));
        }
        else
        {
            FindObjectOfType<FloatingText>().Create("Enter a name");
        }
    }

    /// <summary>
    /// Only an empty string or a single space is rejected. The message is posted as a "Normal" chat
    /// entry, the field is cleared and the chat is reloaded with a scroll to the bottom.
    /// </summary>
    public void SendMessage(InputField text)
    {
        if (text.text != "" && text.text != " ")
        {
            string id = PlayerPrefs.GetString("Clan");
            string sender = GetUsername();
            string message = text.text;
            string type = "Normal";
            AddMessageToDatabase(id, sender, message, type);
            text.text = "";
            StartCoroutine(GetAllMessages(PlayerPrefs.GetString("Clan"), firstTime: true));
        }
    }
    /// <summary>
    /// Posts a "Battle" chat entry whose text is a random number from 1000000 to 1999999 and opens
    /// a quick game with that same number. Other members who tap the battle message in chat call
    /// CreateQuickGame with the same value. The anti-interaction image starts catching raycasts so
    /// the UI behind it cannot be used.
    /// </summary>
    public void SendBattle()
    {
        string id = PlayerPrefs.GetString("Clan");
        string sender = GetUsername();
        string message = UnityEngine.Random.Range(1000000, 2000000).ToString();
        string type = "Battle";
        AddMessageToDatabase(id, sender, message, type);
        StartCoroutine(GetAllMessages(PlayerPrefs.GetString("Clan"), firstTime: true));
        antiInteraction.raycastTarget = true;
        MultiplayerManager.CreateQuickGame(int.Parse(message));
    }
    /// <summary>
    /// Posts a "Dragon" request. Any earlier request by this player is removed on the server first.
    /// </summary>
    public void SendRequest(InputField text)
    {
        string id = PlayerPrefs.GetString("Clan");
        string sender = GetUsername();
        string message = text.text;
        string type = "Dragon";
        RemoveRequestMessageFromDatabase(GetUsername());
        AddMessageToDatabase(id, sender, message, type);
        StartCoroutine(GetAllMessages(PlayerPrefs.GetString("Clan"), firstTime: true));
    }
    /// <summary>
    /// Chat messages, membership checks and member entries identify players by this social-platform
    /// user name.
    /// </summary>
    public static string GetUsername()
    {
        return Social.localUser.userName;
    }
    private static string GetDevice()
    {
        return "Android";
    }
    /// <summary>
    /// Fire-and-forget post. "&amp;" and "|" in the text become "-" because the chat payload uses
    /// "|" between messages and "&amp;" between sender, text and type. The request is not awaited,
    /// so a chat reload started right after may not yet include the new message; the 3-second loop
    /// picks it up later.
    /// </summary>
    private void AddMessageToDatabase(string id, string sender, string message, string type)
    {
        WWWForm form = new WWWForm();
        form.AddField("id", id);
        form.AddField("sender", sender);
        form.AddField("message", message.Replace("&", "-").Replace("|", "-"));
        form.AddField("type", type);
        WWW www = new WWW("http://clan-server.example/SendMessage.php", form);
    }
    /// <summary>
    /// Asks the server to drop the battle message posted by the local user, then reloads the chat
    /// so the removed entry disappears through the diff.
    /// </summary>
    public void RemoveBattleMessageFromDatabase()
    {
        WWWForm form = new WWWForm();
        form.AddField("name", GetUsername());
        WWW www = new WWW("http://clan-server.example/RemoveBattle.php", form);
        StartCoroutine(GetAllMessages(PlayerPrefs.GetString("Clan"), firstTime: true));
    }
    /// <summary>
    /// Asks the server to drop the request message posted by the given player, then reloads the
    /// chat.
    /// </summary>
    public void RemoveRequestMessageFromDatabase(string name)
    {
        WWWForm form = new WWWForm();
        form.AddField("name", name);
        WWW www = new WWW("http://clan-server.example/RemoveRequest.php", form);
        StartCoroutine(GetAllMessages(PlayerPrefs.GetString("Clan"), firstTime: true));
    }

    /// <summary>
    /// Re-checks membership and the chat title for the stored clan.
    /// </summary>
    public void RefreshChat()
    {
        if (PlayerPrefs.GetString("Clan") != "")
        {
            StartCoroutine(GetName(PlayerPrefs.GetString("Clan")));
        }
    }
    /// <summary>
    /// Fetches every message for the clan and hands the text to the diff, but only while the local
    /// Clan key is non-empty. With firstTime the canvases are refreshed around setting the scroll
    /// position to 0 so the view lands on the newest message after the layout has been rebuilt.
    /// </summary>
    private IEnumerator GetAllMessages(string id, bool firstTime)
    {
        if (PlayerPrefs.GetString("Clan") != "")
        {
            WWWForm form = new WWWForm();
            form.AddField("id", id);
            WWW getAllMessages = new WWW("http://clan-server.example/GetClanMessages.php", form);
            yield return getAllMessages;
            SpawnMessagesButtons(getAllMessages.text);
            if (firstTime)
            {
                Canvas.ForceUpdateCanvases();
                messagesContent.parent.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 0f;
                Canvas.ForceUpdateCanvases();
            }
        }
    }
    /// <summary>
    /// Diffs two payloads of "|"-separated messages, each "sender&amp;text&amp;type". Example: last
    /// "A&amp;hi&amp;Normal|B&amp;x&amp;Battle", new "B&amp;x&amp;Battle|C&amp;yo&amp;Normal" adds
    /// C's message and removes A's. Additions subtract old entries one at a time, so a duplicate
    /// message appearing twice is added once. Removals use Except, which compares distinct entries.
    /// The new payload is stored only after the lists are built.
    /// </summary>
    private void SpawnMessagesButtons(string data)
    {
        if (lastData != data)
        {
            List<string> lastDataList = new List<string>(lastData.Split(new string[1] { "|" }, StringSplitOptions.RemoveEmptyEntries));
            List<string> newDataList = new List<string>(data.Split(new string[1] { "|" }, StringSplitOptions.RemoveEmptyEntries));
            List<string> messagesToAdd = new List<string>();
            List<string> messagesToRemove = lastDataList.Except(newDataList).ToList();
            foreach (string oldMessage in lastDataList)
            {
                newDataList.Remove(oldMessage);
            }
            messagesToAdd = newDataList;
            lastData = data;
            foreach (string message in messagesToAdd)
            {
                string[] splitMessage = message.Split('&');
                // An empty type is shown as a normal message. Anything that is not Normal, Battle
                // or Dragon gets no button.
                if (splitMessage[2] == "Normal" || splitMessage[2] == "")
                {
                    GameObject chatButton = Instantiate(messageButtonPrefab, messagesContent);
                    chatButton.transform.Find("Name").GetComponent<Text>().text = splitMessage[0];
                    chatButton.transform.Find("Text").GetComponent<Text>().text = splitMessage[1];
                }
                else if (splitMessage[2] == "Battle")
                {
                    GameObject battleButton = Instantiate(battleButtonPrefab, messagesContent);
                    battleButton.transform.Find("Name").GetComponent<Text>().text = splitMessage[0];
                    battleButton.transform.Find("Button").GetComponent<Button>().onClick.AddListener(delegate
                    {
                        MultiplayerManager.CreateQuickGame(int.Parse(splitMessage[1]));
                    });
                }
                else if (splitMessage[2] == "Dragon")
                {
                    GameObject requestButton = Instantiate(requestButtonPrefab, messagesContent);
                    requestButton.transform.Find("Name").GetComponent<Text>().text = splitMessage[0];
                    requestButton.transform.Find("Text").GetComponent<Text>().text = splitMessage[1];
                    // On someone else's request, tapping opens the donation picker and records
                    // this button so DonateDragon can disable it; on the player's own request the
                    // button is disabled.
                    if (splitMessage[0] != GetUsername())
                    {
                        requestButton.transform.Find("Button").GetComponent<Button>().onClick.AddListener(delegate
                        {
                            OpenDragonSenderUI(splitMessage[0]);
                        });
                        requestButton.transform.Find("Button").GetComponent<Button>().onClick.AddListener(delegate
                        {
                            ChangeSelectedButton(requestButton.transform.Find("Button").GetComponent<Button>());
                        });
                    }
                    else
                    {
                        requestButton.transform.Find("Button").GetComponent<Button>().interactable = false;
                    }
                }
            }
            if (messagesToRemove.Count != 0)
            {
                foreach (string messageToremove in messagesToRemove)
                {
                    // A removed message is matched to children by sender, by text when the child
                    // has a Text object (battle rows have none), and by type, which is inferred
                    // from whether the row has a Button. Every matching child is destroyed, not
                    // only the first.
                    foreach (Transform child in messagesContent)
                    {
                        string name = child.Find("Name").GetComponent<Text>().text;
                        bool hasButton = child.Find("Button") != null;
                        string[] splitmessageToremove = messageToremove.Split('&');
                        bool sameText = child.Find("Text") == null || child.Find("Text").GetComponent<Text>().text == splitmessageToremove[1];
                        if (name == splitmessageToremove[0] && sameText && (splitmessageToremove[2] == "Battle" && hasButton || splitmessageToremove[2] == "Normal" && !hasButton || splitmessageToremove[2] == "Dragon" && hasButton))
                        {
                            Destroy(child.gameObject);
                            // When a dragon request disappears, the donation may have been
                            // answered, so the donated-dragon check runs again.
                            if (splitmessageToremove[2] == "Dragon")
                            {
                                StartCoroutine(GetDonatedDragon());
                            }
                        }
                    }
                }
            }
        }
    }
    public void ChangeSelectedButton(Button button)
    {
        selectedButton = button;
    }
    /// <summary>
    /// Lists one button per dragon type of which the player owns at least one dragon that is not
    /// breeding, labelled with that count, e.g. "x3". It remembers who asked and clears any
    /// previous choice.
    /// </summary>
    public void OpenDragonSenderUI(string username)
    {
        donateDragonCanvas.SetActive(true);
        donateDragonsContent.DestroyChildren();
        requestUser = username;
        selectedDragon = null;
        List<Dragon> allDragonsTypes = FindObjectOfType<DragonsPlacement>().allDragonsType;
        List<AllDragon> allDragons = FindObjectOfType<AllDragons>().allDragons;
        foreach (Dragon dragon in allDragonsTypes)
        {
            List<AllDragon> allSpecificDragons = allDragons.Where((AllDragon x) => x.dragonName == dragon.name && !x.isBreeding).ToList();
            if (allSpecificDragons.Count > 0)
            {
                GameObject dragonButton = Instantiate(donateDragonButtonPrefab, donateDragonsContent);
                dragonButton.transform.Find("Image").GetComponent<Image>().sprite = dragon.icon;
                dragonButton.transform.Find("Text").GetComponent<Text>().text = "x" + allSpecificDragons.Count;
                dragonButton.GetComponent<Button>().onClick.AddListener(delegate
                {
                    SelectDragonToDonate(dragon, dragonButton);
                });
            }
        }
    }
    /// <summary>
    /// Resets every button in the list to normal size and enlarges the chosen one to 1.1 to mark
    /// the selection.
    /// </summary>
    public void SelectDragonToDonate(Dragon dragon, GameObject button)
    {
        foreach (RectTransform child in donateDragonsContent)
        {
            child.localScale = new Vector2(1f, 1f);
        }
        selectedDragon = dragon;
        button.GetComponent<RectTransform>().localScale = new Vector2(1.1f, 1.1f);
    }
    /// <summary>
    /// Takes the first owned, non-breeding dragon of the chosen type and removes it from its parent
    /// habitat, or from its park when the parent has no HabitatIdentifier. It frees one space
    /// there, destroys the dragon object and drops it from AllDragons. It then clears the
    /// requester's message and posts the donation under the dragon's identificationName.
    /// selectedButton must have been set by the request button's click.
    /// </summary>
    public void DonateDragon()
    {
        if (selectedDragon != null)
        {
            donateDragonCanvas.GetComponent<CanvasAnimator>().Close();
            selectedButton.interactable = false;
            AllDragons allDragons = FindObjectOfType<AllDragons>();
            AllDragon dragon = allDragons.allDragons.Where((AllDragon x) => x.dragonName == selectedDragon.name && !x.isBreeding).ToList()[0];
            if (dragon.dragonGameobject.transform.parent.GetComponent<HabitatIdentifier>() != null)
            {
                HabitatIdentifier habitatIdentifier = dragon.dragonGameobject.transform.parent.GetComponent<HabitatIdentifier>();
                habitatIdentifier.allDragons.Remove(dragon.habitatDragon);
                habitatIdentifier.space -= 1;
            }
            else
            {
                ParkIdentifier parkIdentifier = dragon.dragonGameobject.transform.parent.GetComponent<ParkIdentifier>();
                parkIdentifier.allDragons.Remove(dragon.habitatDragon);
                parkIdentifier.space -= 1;
            }
            Destroy(dragon.dragonGameobject);
            allDragons.allDragons.Remove(dragon);
            RemoveRequestMessageFromDatabase(requestUser);
            AddDonationToDatabase(requestUser, selectedDragon.identificationName);
        }
        else
        {
            FloatingMessage.Create("No dragon selected");
        }
    }
    /// <summary>
    /// Checks the server for a dragon donated to this player. A non-empty reply is stored in
    /// PlayerPrefs "DonatedDragon", and the same form is posted to the removal script so the
    /// donation is handed out once.
    /// </summary>
    private IEnumerator GetDonatedDragon()
    {
        WWWForm form = new WWWForm();
        form.AddField("name", GetUsername());
        WWW www = new WWW("http://clan-server.example/GetDonatedDragon.php", form);
        yield return www;
        if (www.text != null && www.text != "")
        {
            PlayerPrefs.SetString("DonatedDragon", www.text);
            WWW www2 = new WWW("http://clan-server.example/RemoveDonatedDragon.php", form);
        }
    }
    /// <summary>
    /// Fire-and-forget post of a dragon gift for the receiver.
    /// </summary>
    private void AddDonationToDatabase(string receiver, string dragon)
    {
        WWWForm form = new WWWForm();
        form.AddField("name", receiver);
        form.AddField("dragon", dragon);
        WWW www = new WWW("http://clan-server.example/DonateDragon.php", form);
    }

    /// <summary>
    /// Loads the stored clan to confirm the player is still a member, used at start and on
    /// RefreshChat.
    /// </summary>
    IEnumerator GetName(string id)
    {
        WWWForm form = new WWWForm();
        form.AddField("name", id);
        WWW clanData = new WWW("http://clan-server.example/ClansData.php", form);
        yield return clanData;
        GetUnionName(clanData.text);

    }

    void GetUnionName(string clan)
    {
        DragonsUnion clanInformation = JsonUtility.FromJson<DragonsUnion>(clan);
        HandleKick(clanInformation);
    }
    /// <summary>
    /// If the player's name is no longer in the member list and the local user is authenticated,
    /// the kicked notice shows and the Clan key is cleared. If not authenticated, nothing changes.
    /// Otherwise the chat header shows the clan name.
    /// </summary>
    void HandleKick(DragonsUnion clanInformation)
    {
        bool stillInTheUnion = false;
        foreach (Person person in clanInformation.members)
        {
            if (person.name == GetUsername())
            {
                stillInTheUnion = true;
            }
        }
        if (!stillInTheUnion)
        {
            if (Social.localUser.authenticated)
            {
                gotKickCanvas.SetActive(true);
                PlayerPrefs.SetString("Clan", "");
            }
        }
        else
        {
            chatUnionName.text = clanInformation.name;
        }
    }


    /// <summary>
    /// Fetches one clan by id and routes it to join, leave or display according to the flags.
    /// </summary>
    IEnumerator GetData(string id, bool myClan, bool leave)
    {
        WWWForm form = new WWWForm();
        form.AddField("name", id);
        WWW clanData = new WWW("http://clan-server.example/ClansData.php", form);
        yield return clanData;
        GetClanInformation(clanData.text, myClan, leave);
    }

    /// <summary>
    /// leave takes priority: leave true removes the player; otherwise myClan opens the canvas and
    /// false adds the player as a new member.
    /// </summary>
    void GetClanInformation(string clan, bool myClan, bool leave)
    {
        DragonsUnion clanInformation = JsonUtility.FromJson<DragonsUnion>(clan);
        if (!leave)
        {
            if (!myClan)
            {
                AddPerson(clanInformation.id, clanInformation);
            }
            else
            {
                OpenUnionCanvas(clanInformation, true);
            }
        }
        else
        {
            RemovePerson(clanInformation.id, clanInformation);
        }

    }

    /// <summary>
    /// Searches clans by name for this device type; the results replace the browse list.
    /// </summary>
    IEnumerator GetSimiliarNameUnions(string name)
    {
        WWWForm form = new WWWForm();
        form.AddField("name", name);
        form.AddField("device", GetDevice());
        WWW clansData = new WWW("http://clan-server.example/SearchClan.php", form);
        yield return clansData;
        GetClansInformation(clansData.text);
    }
    IEnumerator GetRandomClans(int number)
    {
        WWWForm form = new WWWForm();
        form.AddField("number", number);
        form.AddField("device", GetDevice());
        WWW clansData = new WWW("http://clan-server.example/RandomClans.php", form);
        yield return clansData;
        GetClansInformation(clansData.text);
    }
    /// <summary>
    /// The reply is a "|"-separated list of clan JSON objects, parsed with JsonUtility. They
    /// replace randomClans and the buttons are rebuilt.
    /// </summary>
    void GetClansInformation(string clans)
    {
        string[] splitedClans = clans.Split(new string[1] { "|" }, StringSplitOptions.RemoveEmptyEntries);
        List<DragonsUnion> retrievedClans = new List<DragonsUnion>();
        foreach (string clan in splitedClans)
        {
            DragonsUnion clanToAdd = JsonUtility.FromJson<DragonsUnion>(clan);
            retrievedClans.Add(clanToAdd);
        }
        randomClans = retrievedClans;
        InstantiateUnionsButtons();
    }

    /// <summary>
    /// Fire-and-forget: overwrites the whole stored clan with the serialised object, member list
    /// included.
    /// </summary>
    void EditClan(string id, DragonsUnion newUnion)
    {
        WWWForm form = new WWWForm();
        form.AddField("id", id);
        string clan = JsonUtility.ToJson(newUnion);
        form.AddField("clan", clan);
        WWW www = new WWW("http://clan-server.example/EditClan.php", form);
    }
    /// <summary>
    /// Prefills the edit form. Each dropdown is set to the index of the option whose text matches
    /// the current value; if none matches it falls back to index 0, and if several match the last
    /// one wins.
    /// </summary>
    public void OpenEditCanvas(string currentBio, string currentPassword, string currentFlag, string currentColor, string currentLocation)
    {
        editCanvas.SetActive(true);
        editorBioField.text = currentBio;
        editorPasswordField.text = currentPassword;
        int flagNumber = 0;
        for (int i = 0; i < editorFlagSelector.options.Count; i++)
        {
            if (editorFlagSelector.options[i].text == currentFlag)
            {
                flagNumber = i;
            }
        }
        editorFlagSelector.value = flagNumber;
        int colorNumber = 0;
        for (int i = 0; i < editorColorSelector.options.Count; i++)
        {
            if (editorColorSelector.options[i].text == currentColor)
            {
                colorNumber = i;
            }
        }
        editorColorSelector.value = colorNumber;
        int locationNumber = 0;
        for (int i = 0; i < editorLocationSelector.options.Count; i++)
        {
            if (editorLocationSelector.options[i].text == currentLocation)
            {
                locationNumber = i;
            }
        }
        editorLocationSelector.value = locationNumber;
    }
    public void Edit()
    {
        StartCoroutine(GetUnionBeforeEdit(PlayerPrefs.GetString("Clan")));
    }
    /// <summary>
    /// Refetches the clan right before saving so member changes made since the canvas opened are
    /// kept. Only bio, password, flag, colour and location are replaced from the form. The union
    /// view reloads after half a second to give the write time to land, and the castle flag is
    /// refreshed.
    /// </summary>
    IEnumerator GetUnionBeforeEdit(string id)
    {
        WWWForm form = new WWWForm();
        form.AddField("name", id);
        WWW clanData = new WWW("http://clan-server.example/ClansData.php", form);
        yield return clanData;
        DragonsUnion clanInformation = JsonUtility.FromJson<DragonsUnion>(clanData.text);
        clanInformation.bio = editorBioField.text;
        clanInformation.password = editorPasswordField.text;
        clanInformation.icon = editorFlagSelector.options[editorFlagSelector.value].text;
        clanInformation.color = editorColorSelector.options[editorColorSelector.value].text;
        clanInformation.location = editorLocationSelector.options[editorLocationSelector.value].text;
        EditClan(id, clanInformation);
        StartCoroutine(DelayedUnionRefresh(0.5f));
        StartCoroutine(GameObject.FindWithTag("Castle").GetComponent<DragonsUnionCastleIdentifer>().SetFlag());
    }
    /// <summary>
    /// Fire-and-forget post of the clan's total trophies, used for the top list.
    /// </summary>
    void EditTrophies(string id, int trophies)
    {
        WWWForm form = new WWWForm();
        form.AddField("id", id);
        form.AddField("trophies", trophies);
        WWW www = new WWW("http://clan-server.example/EditTrophies.php", form);
    }

    /// <summary>
    /// Requests the 10 clans with the most trophies for this device and lists them in the order the
    /// server returns.
    /// </summary>
    IEnumerator GetTopClans(int number)
    {
        WWWForm form = new WWWForm();
        form.AddField("number", number);
        form.AddField("device", GetDevice());
        WWW clansData = new WWW("http://clan-server.example/MostTrophies.php", form);
        yield return clansData;
        InstatiateTopUnions(clansData.text);
    }

    /// <summary>
    /// Shows each clan's name and the sum of its members' trophies.
    /// </summary>
    void InstatiateTopUnions(string clans)
    {
        string[] splitedClans = clans.Split(new string[1] { "|" }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string clan in splitedClans)
        {
            DragonsUnion clanToAdd = JsonUtility.FromJson<DragonsUnion>(clan);
            GameObject topUnion = Instantiate(topUnionPrefab, topUnionsContent);
            topUnion.transform.Find("Name").GetComponent<Text>().text = clanToAdd.name;
            int totalTrofies = 0;
            foreach (Person member in clanToAdd.members)
            {
                totalTrofies += member.trophies;
            }
            topUnion.transform.Find("Trophies").GetComponent<Text>().text = totalTrofies.ToString();
        }
    }
    IEnumerator GetTrophies(string id)
    {
        WWWForm form = new WWWForm();
        form.AddField("name", id);
        WWW clanData = new WWW("http://clan-server.example/GetTrophies.php", form);
        yield return clanData;
    }
    /// <summary>
    /// Copies the local trophy count into this player's member entry, writes the clan back, then
    /// posts the new clan total. It returns at once when the player has no clan. PlayerPrefs
    /// "Trophies" must hold an integer string, because int.Parse throws on anything else.
    /// </summary>
    public IEnumerator UpdateUserTrophies()
    {
        if (PlayerPrefs.GetString("Clan") == "")
        {
            yield break;
        }
        string id = PlayerPrefs.GetString("Clan");
        WWWForm form = new WWWForm();
        form.AddField("name", id);
        WWW clanData = new WWW("http://clan-server.example/ClansData.php", form);
        yield return clanData;
        DragonsUnion clanInformation = JsonUtility.FromJson<DragonsUnion>(clanData.text);
        clanInformation.members.Where((Person x) => x.name == GetUsername()).ToList().ForEach(delegate (Person x)
        {
            x.trophies = int.Parse(PlayerPrefs.GetString("Trophies"));
        });
        EditClan(id, clanInformation);
        int totalTrofies = 0;
        foreach (Person person in clanInformation.members)
        {
            totalTrofies += person.trophies;
        }
        EditTrophies(id, totalTrofies);
    }

    /// <summary>
    /// Names longer than 20 characters are cut to 17 plus "...", so a 25-character name prints as
    /// its first 17 characters followed by "...", 20 in all.
    /// </summary>
    public void OpenKickCanvas(string name, GameObject button)
    {
        if (!cantRemove)
        {
            kickCanvas.SetActive(true);
            string printedName = "";
            if (name.Length > 20)
            {
                printedName = name.Substring(0, 17) + "...";
            }
            else
            {
                printedName = name;
            }
            kickCanvas.transform.Find("Title").GetComponent<Text>().text = "Are you sure" + Environment.NewLine + "of removing" + Environment.NewLine + printedName + "?";
            userToRemove = name;
        }
    }
    /// <summary>
    /// Locks further kick dialogs until OpenMyUnion runs again, which DelayedUnionRefresh does
    /// after the write.
    /// </summary>
    public void Kick()
    {
        kickCanvas.GetComponent<CanvasAnimator>().Close();
        cantRemove = true;
        StartCoroutine(GetUnionBeforeKick(PlayerPrefs.GetString("Clan")));
    }
    /// <summary>
    /// Refetches the clan and removes the chosen member. When nobody has that name, indexing the
    /// empty result throws and is caught as "Member not found". The clan is written back either
    /// way.
    /// </summary>
    IEnumerator GetUnionBeforeKick(string id)
    {
        WWWForm form = new WWWForm();
        form.AddField("name", id);
        WWW clanData = new WWW("http://clan-server.example/ClansData.php", form);
        yield return clanData;
        DragonsUnion clanInformation = JsonUtility.FromJson<DragonsUnion>(clanData.text);
        try
        {
            Person personToRemove = clanInformation.members.Where((Person x) => x.name == userToRemove).ToList()[0];
            clanInformation.members.Remove(personToRemove);
            FloatingMessage.Create("Member removed");
        }
        catch (Exception)
        {
            FloatingMessage.Create("Member not found");
        }
        EditClan(id, clanInformation);
        StartCoroutine(DelayedUnionRefresh(0.5f));
    }
    /// <summary>
    /// Uses scaled time, unlike the chat loop, so it stretches with Time.timeScale.
    /// </summary>
    IEnumerator DelayedUnionRefresh(float delay)
    {
        yield return new WaitForSeconds(delay);
        OpenMyUnion();
    }
    #region addPerson/removePerson

    /// <summary>
    /// Validates in order: the player has no clan, the name is set, and 10000 coins are available.
    /// The coins are spent and saved before the clan is built. "'" and "|" in the name and bio
    /// become "-", and "|" also separates clans in list replies. The owner comes from the Play
    /// Games display name.
    /// </summary>
    public void CreateDragonsUnion()
    {
        if (PlayerPrefs.GetString("Clan") == "")
        {
            if (nameField.text != "")
            {
                if (MoneyManager.HasMoney(10000))
                {
                    MoneyManager.RemoveMoney(10000);
                    MoneyManager.SaveMoney();
                    string name = nameField.text.Replace("'", "-").Replace("|", "-");
                    string bio = bioField.text.Replace("'", "-").Replace("|", "-");
                    string password = passwordField.text;
                    string icon = flagSelector.options[flagSelector.value].text;
                    string color = colorSelector.options[colorSelector.value].text;
                    string location = locationSelector.options[locationSelector.value].text;
                    string owner = "";
                    owner = PlayGamesPlatform.Instance.GetUserDisplayName();
                    CreateDragonsUnion(name, bio, icon, color, location, owner, password);
                    PlayGamesManager.UnlockAchievement("ACHIEVEMENT_ID_PLACEHOLDER");
                    FindObjectOfType<FloatingText>().Create("Dragons Union created");
                    dragonsUnionCanvas.SetActive(value: false);
                }
                else
                {
                    FindObjectOfType<FloatingText>().Create("Not enough coins");
                }
            }
            else
            {
                FindObjectOfType<FloatingText>().Create("Enter a name");
            }
        }
        else
        {
            FindObjectOfType<FloatingText>().Create("You are already in a clan");
        }
    }

    /// <summary>
    /// Builds the clan with a 10-character id and the creator as its only member. The local Clan
    /// key is set before the creation post is sent, and an analytics event records the name and id.
    /// device ends up as "Android", since the second assignment overwrites the first.
    /// </summary>
    public static void CreateDragonsUnion(string name, string bio, string icon, string color, string location, string owner, string password)
    {
        DragonsUnion union = new DragonsUnion();
        union.name = name;
        union.id = RandomString(10);
        union.bio = bio;
        union.icon = icon;
        union.color = color;
        union.location = location;
        union.owner = owner;
        union.password = password;
        union.device = "Editor";
        union.device = "Android";
        union.members.Add(CreatePerson());
        string textToPost = JsonUtility.ToJson(union);
        print(textToPost);
        JoinClan(union.id);
        AddUnionToDatabase(textToPost, union.id, union.device);
        string eventName = "clanCreated";
        Dictionary<string, object> eventProperties = new()
        {
            { "Name: " , union.name },
            { "ID: " , union.id }
        };
        Analytics.CustomEvent(eventName, eventProperties);
    }
    static void AddUnionToDatabase(string union, string id, string device)
    {
        WWWForm form = new WWWForm();
        form.AddField("id", id);
        form.AddField("clan", union);
        form.AddField("device", device);
        WWW www = new WWW("http://clan-server.example/CreateClan.php", form);
    }
    public static void JoinClan(string id)
    {
        PlayerPrefs.SetString("Clan", id);
    }

    /// <summary>
    /// Reads the level from LevelsManager and parses the trophies from PlayerPrefs, which must hold
    /// an integer.
    /// </summary>
    static Person CreatePerson()
    {
        return new Person
        {
            name = GetUsername(),
            level = FindObjectOfType<LevelsManager>().level,
            trophies = int.Parse(PlayerPrefs.GetString("Trophies"))
        };
    }
    /// <summary>
    /// Adds the player when fewer than 20 members are present and writes the clan. Because the Clan
    /// key is already set by then, the refreshed browse list leaves out this clan. A full clan
    /// clears the key that was set before the fetch.
    /// </summary>
    void AddPerson(string id, DragonsUnion union)
    {
        if (union.members.Count < 20)
        {
            unionCanvas.SetActive(value: false);
            union.members.Add(CreatePerson());
            EditClan(id, union);
            FindObjectOfType<FloatingText>().Create("You joined in " + union.name);
            SpawnUnionsButtons();
        }
        else
        {
            PlayerPrefs.SetString("Clan", "");
            FindObjectOfType<FloatingText>().Create("The Dragons Union is full");
        }
    }
    /// <summary>
    /// Finds the player's entry by Play Games display name. If none matches, nothing is removed,
    /// but the clan is still written and the local key cleared. A clan left with no members is
    /// deleted on the server.
    /// </summary>
    void RemovePerson(string id, DragonsUnion union)
    {
        Person personToRemove = null;
        foreach (Person person in union.members)
        {
            if (person.name == PlayGamesPlatform.Instance.GetUserDisplayName())
            {
                personToRemove = person;
                break;
            }
        }
        union.members.Remove(personToRemove);
        EditClan(id, union);
        PlayerPrefs.SetString("Clan", "");
        unionCanvas.SetActive(value: false);
        FindObjectOfType<FloatingText>().Create("You left your Dragons Union");
        if (union.members.Count == 0)
        {
            DeleteClan(id);
        }
    }

    /// <summary>
    /// Toggles the slider's openState and flips the arrow vertically. After a connection check it
    /// shows either the clan chat or the no-clan panel. On failure it shows the NoConnection object
    /// beside the chat and hides both panels. Membership is read before the request starts.
    /// </summary>
    public void OpenChatSlider(Animator slider)
    {
        slider.SetBool("openState", !slider.GetBool("openState"));
        arrowImage.localScale = new Vector3(1f, arrowImage.localScale.y * -1f, 1f);
        bool isInsideUnion = PlayerPrefs.GetString("Clan") != "";
        StartCoroutine(InternetConnection(delegate (bool success)
        {
            if (success)
            {
                if (isInsideUnion)
                {
                    unionChat.SetActive(value: true);
                    noUnionChat.SetActive(value: false);

                }
                else
                {
                    noUnionChat.SetActive(value: true);
                    unionChat.SetActive(value: false);
                }

            }
            else
            {
                unionChat.transform.parent.Find("NoConnection").gameObject.SetActive(value: true);
                unionChat.SetActive(value: false);
                noUnionChat.SetActive(value: false);
            }
        }));
    }





    #endregion

    #region utilities

    /// <summary>
    /// Fire-and-forget request that deletes the clan with this id on the server.
    /// </summary>
    static void DeleteClan(string id)
    {
        WWWForm form = new WWWForm();
        form.AddField("id", id);
        WWW www = new WWW("http://clan-server.example/DeleteClan.php", form);
    }
    /// <summary>
    /// Draws each character from the 26 capital letters and 10 digits, so a 10-character id has
    /// 36^10 possible values.
    /// </summary>
    public static string RandomString(int length)
    {
        return new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", length).Select((string s) => s[random.Next(s.Length)]).ToArray());
    }

    /// <summary>
    /// Requests the server root and reports false when the request returns an error and true
    /// otherwise; the callback runs once, after the reply.
    /// </summary>
    public IEnumerator InternetConnection(Action<bool> action)
    {
        WWW www = new WWW("http://clan-server.example/");
        yield return www;
        if (www.error != null)
        {
            action(false);
        }
        else
        {
            action(true);
        }
    }
    public void OpenNoConnectionCanvas()
    {
        noConnectionCanvas.SetActive(value: true);
    }
    #endregion
}
