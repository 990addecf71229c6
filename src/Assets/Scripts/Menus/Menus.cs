/*
 * Owns the in-game menu state. Start registers this object as the static menu, caches the
 * inventory, tooltip and hover selection, and closes every panel. It also subscribes to the
 * level-loaded event so each new level starts with menus closed. Update turns the inventory
 * buttons into toggleMenus(2) and Escape into toggleMenus(3). The bool menuopen decides whether a
 * toggle opens a panel or closes all of them, and the player's ShipController is disabled while a
 * menu is open.
 */
using Sollevik.MasterScene;
using UnityEngine;
using UnityEngine.UI;

public class Menus : MonoBehaviour
{
    public static Inventory inventory;
    public static ToolTip StaticToolTip;
    public static Transform MenueRoot;
    public static RectTransform HoverSelection;
    public static Menus menu;
    public GameObject leaveMenue;
    public GameObject SystemMenue;
    public GameObject abzeichen;
    public Text Helptext;
    public Transform ButtonPoint;
    public RectTransform Hover;
    public AudioSource dropsound;
    bool menuopen;

    // Start is called before the first frame update
    void Start()
    {
        menu = this;
        Initialize();
        // The handler is removed in OnDestroy, so the static event never calls into a destroyed
        // menu.
        MasterScene_Manager._onFinishedLoadingLevel += MasterScene_Manager__onFinishedLoadingLevel;
    }

    private void MasterScene_Manager__onFinishedLoadingLevel()
    {
        disablemenues();
    }

    private void OnDestroy()
    {
        MasterScene_Manager._onFinishedLoadingLevel -= MasterScene_Manager__onFinishedLoadingLevel;
    }

    void Initialize()
    {
        // Takes the first Inventory found, inactive ones included; indexing throws if there is
        // none.
        inventory = GetComponentsInChildren<Inventory>(true)[0];
        inventory.Initialize();

        HoverSelection = Hover;
        MenueRoot = transform;
        StaticToolTip = GetComponentInChildren<ToolTip>();
        disablemenues();
    }

    // Update is called once per frame
    void Update()
    {

        // No menu input is read at all while an item is being dragged.
        if (SlotContent.ItemBeingDragged)
            return;

        if (Input.GetButtonDown("Inventory"))
        {
            toggleMenus(2);
        }
        if (Input.GetButtonDown("InventoryController"))
        {
            toggleMenus(2);
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            toggleMenus(3);
        }
        // The lookup without the include-inactive flag only finds an active tooltip, so it is
        // retried each frame until one turns up.
        if (StaticToolTip == null)
            StaticToolTip = GetComponentInChildren<ToolTip>();

    }
    public void toggleMenus(int Menu)
    {
        menu.Helptext.text = "";
        // Any call while a menu is open closes everything, whatever Menu is, so Escape while the
        // inventory is open closes it rather than opening the leave menu.
        if (!menuopen)
        {

            switch (Menu)
            {
                case 0:
                    inventory.gameObject.SetActive(true);
                    break;
                case 1:
                    inventory.gameObject.SetActive(true);
                    break;
                case 2:
                    inventory.gameObject.SetActive(true);
                    break;
                case 3:
                    leaveMenue.gameObject.SetActive(true);
                    break;
                default:
                    break;
            }
            menuopen = true;
        }
        else
        {
            disablemenues();
        }
        // The ship only steers while no menu is open.
        if (Player._Current)
            Player._Current.GetComponent<ShipController>().enabled = !menuopen;
    }
    public void disablemenues()
    {
        inventory.gameObject.SetActive(false);
        StaticToolTip.HideTooltip();

        HoverSelection.gameObject.SetActive(false);
        leaveMenue.SetActive(false);
        SystemMenue.SetActive(false);
        // Closing always gives control back to the ship, even when nothing was open.
        if (Player._Current)
            Player._Current.GetComponent<ShipController>().enabled = true;
        menuopen = false;
    }
    public void closeLeavemenu()
    {
        leaveMenue.SetActive(false);
    }

    public void toggleLeavemenu()
    {
        leaveMenue.SetActive(!leaveMenue.activeSelf);
        
    }
    public void LeaveGane()
    {
        SaveSystem.getSingleton._Save(null);
        GamePlayStatics.Settings.CompletedLevels = 0; // a left run is over: the next starts at the list's first level
        // disablemenues runs before the scene change, so the ship controller is re-enabled and
        // menuopen cleared on the way out.
        ClearInventories();
        disablemenues();
        MasterScene_Manager._Instance._ChangeScene("MainMenu");
        leaveMenue.SetActive(false);
    }
    public void ClearInventories()
    {
    }
}
