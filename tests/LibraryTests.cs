/*
 * Tests library components outside the game scene by building their object trees by hand: a form
 * dialog, a generic object pool, static helpers and weapon data, and a WebGL inventory. Child
 * makes a named child carrying one component. FieldOf, Serialize and Part reach private serialized
 * fields by reflection so the dialog can be wired as a scene would wire it. Roots are built
 * inactive and switched on only once every field is set, so components wake with their references
 * already in place.
 */
using System;
using System.Reflection;
using DalraVo.GDPRService;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LibraryTests : EngineTest
{
    /// <summary>
    /// An empty component used only as the pooled type.
    /// </summary>
    class Item : MonoBehaviour { }

    static T Child<T>(string name, GameObject parent) where T : Component
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent.transform, false);
        return g.AddComponent<T>();
    }

    // Private [SerializeField] values, set as Unity's serializer does (base classes included).
    static FieldInfo FieldOf(object target, string field)
    {
        // DeclaredOnly makes each step search a single class, so private fields declared in base
        // classes are found by walking BaseType. A name no class declares runs t down to null, and
        // the next GetField throws.
        for (var t = target.GetType(); ; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null)
                return f;
        }
    }

    static void Serialize(object target, string field, object value) => FieldOf(target, field).SetValue(target, value);

    static T Part<T>(FormDialog dialog, string field) => (T)FieldOf(dialog, field).GetValue(dialog);

    // A form dialog as a scene holds it: a 400x400 panel at the screen centre, block beside it.
    static FormDialog Dialog()
    {
        var root = new GameObject("GDPR");
        root.SetActive(false);
        var panel = Child<RectTransform>("dialog", root);
        panel.sizeDelta = new Vector2(400, 400);
        // With a size of 400 centred at (540, 960), the panel covers x 340 to 740 and y 760 to
        // 1160.
        panel.position = new Vector3(540, 960, 0);
        var dialog = panel.gameObject.AddComponent<FormDialog>();
        dialog.block = Child<Image>("block", root).gameObject;
        foreach (var b in new[] { "positiveButton", "negativeButton", "neutralButton", "closeButton" })
            Serialize(dialog, b, Child<Button>(b, panel.gameObject));
        foreach (var t in new[] { "title", "positiveTitle", "negativeTitle", "neutralTitle", "content" })
            Serialize(dialog, t, Child<TextMeshProUGUI>(t, panel.gameObject));
        Serialize(dialog, "input", Child<TMP_InputField>("input", panel.gameObject));
        root.SetActive(true);
        return dialog;
    }

    static string Text(FormDialog dialog, string field) => Part<TextMeshProUGUI>(dialog, field).text;

    [Fact]
    public void FormDialogShowsTitlesRunsListenersAndReadsInput()
    {
        var dialog = Dialog();
        // Stays inactive until Show, even though its root was switched on.
        Assert.False(dialog.gameObject.activeSelf);
        dialog.SetTitle("Privacy");
        dialog.SetPositiveTitle("Accept");
        dialog.SetNegativeTitle("Decline");
        dialog.SetContent("Your e-mail");
        dialog.ActivateNegativeButton(true);
        int accepted = 0;
        dialog.AddOnPositiveListener(() => accepted++);
        dialog.Show();
        Assert.True(dialog.gameObject.activeSelf && dialog.block.activeSelf);
        Assert.True(GameObject.Find("negativeButton") != null);
        Assert.Equal(("Privacy", "Accept", "Decline", "Your e-mail"),
            (Text(dialog, "title"), Text(dialog, "positiveTitle"), Text(dialog, "negativeTitle"), Text(dialog, "content")));

        Part<TMP_InputField>(dialog, "input").text = "me@example.com";
        Assert.Equal("me@example.com", dialog.GetData());
        Tap("positiveButton");
        Assert.Equal(1, accepted);
        Assert.False(dialog.gameObject.activeSelf || dialog.block.activeSelf);
        // After the positive tap, the negative button is inactive again, although it was turned on
        // before Show.
        Assert.False(Part<Button>(dialog, "negativeButton").gameObject.activeSelf);
        dialog.Clear();
        Assert.Equal("", dialog.GetData());
    }

    [Fact]
    public void DialogHideClearsListenersAutoHideOffKeepsItOpenAutoBlockWaitsForShow()
    {
        var dialog = Dialog();
        int taps = 0;
        dialog.AddOnPositiveListener(() => taps++);
        // Hide drops the listener added before it, so the later tap counts nothing.
        dialog.Hide();
        dialog.Show();
        Tap("positiveButton");
        Assert.Equal(0, taps);

        dialog.SetAutoHide(false);
        dialog.AddOnPositiveListener(() => taps++);
        dialog.Show();
        Tap("positiveButton");
        Assert.Equal(1, taps);
        Assert.True(dialog.gameObject.activeSelf);
        Tap("closeButton");
        Assert.False(dialog.gameObject.activeSelf);
        // Closing also clears listeners. Reaching exactly 2, not 3, shows that only this new
        // listener ran.
        dialog.AddOnPositiveListener(() => taps++);
        dialog.Show();
        Tap("positiveButton");
        Assert.Equal(2, taps);
        Tap("closeButton");

        dialog.SetAutoBlock(false);
        // Turning auto-block on does not raise the block by itself; the next Show does, and
        // turning it off lowers it at once.
        dialog.SetAutoBlock(true);
        Assert.False(dialog.block.activeSelf);
        dialog.Show();
        Assert.True(dialog.block.activeSelf);
        dialog.SetAutoBlock(false);
        Assert.False(dialog.block.activeSelf);
    }

    [Theory]
    [InlineData(false, 10f, true)]
    [InlineData(true, 600f, true)]
    [InlineData(true, 10f, false)]
    public void TapOutsideHidesTheDialogOnlyWhenCancelable(bool cancelable, float x, bool staysShown)
    {
        var dialog = Dialog();
        dialog.SetCancelable(cancelable);
        dialog.Show();
        Input.mousePosition = new Vector3(x, 900, 0);
        Input.SetMouseButton(0, true);
        Engine.Frame();
        Input.SetMouseButton(0, false);
        Assert.Equal(staysShown, dialog.gameObject.activeSelf);
    }

    static Pool<Item> Pool(int count)
    {
        var holder = new GameObject("Prefabs");
        // The prefab lives under an inactive holder, yet the copies handed out are active.
        holder.SetActive(false);
        var pool = new GameObject("Pool").AddComponent<Pool<Item>>();
        pool.itemPrefab = Child<Item>("item", holder);
        pool.itemContainer = pool.transform;
        // Items are later found at (-200, -200, 0), so the z of 5 given here does not appear in
        // their positions.
        pool.SetInitialPosition(new Vector3(-200, -200, 5));
        pool.Warm(count);
        return pool;
    }

    [Fact]
    public void PoolWarmsCopiesAndHandsThemOutAndBack()
    {
        var pool = Pool(2);
        // Counts only the items waiting in the pool: two warmed, two taken leaves 0, and returning
        // b makes it 1.
        Assert.Equal(2, pool.GetItemCount());
        var a = pool.GetItem();
        var b = pool.GetItem();
        Assert.NotSame(a, b);
        Assert.NotSame(pool.itemPrefab, a);
        Assert.Same(pool.transform, a.transform.parent);
        Assert.Equal(new Vector3(-200, -200, 0), a.transform.position);
        Assert.True(a.gameObject.activeInHierarchy);
        pool.ReturnItem(b);
        Assert.Equal(1, pool.GetItemCount());
    }

    [Fact]
    public void ExhaustedPoolGivesNullAndAReturnedItemComesBackParked()
    {
        var pool = Pool(1);
        var a = pool.GetItem();
        // An empty pool gives null rather than making a new copy. A returned item is moved back to
        // the parking spot and handed out again.
        Assert.Null(pool.GetItem());
        a.transform.position = new Vector3(3, 4, 0);
        pool.ReturnItem(a);
        Assert.Equal(new Vector3(-200, -200, 0), a.transform.position);
        Assert.Same(a, pool.GetItem());
    }

    [Fact]
    public void HelpersAnglesTimeLayersAndWeaponCopies()
    {
        Assert.Equal(90f, Utilities.DegFromVector2(new Vector2(0, 1)), 3);
        var v = Utilities.DegtoVector2(90);
        Assert.Equal((0f, 1f), ((float)Math.Round(v.x, 3), (float)Math.Round(v.y, 3)));
        var r = Utilities.Rotate(new Vector2(1, 0), 90);
        Assert.Equal((0f, 1f), ((float)Math.Round(r.x, 3), (float)Math.Round(r.y, 3)));
        // Angle measures counterclockwise from +x in the range 0 to 360, so straight down gives
        // 270 rather than -90.
        Assert.Equal(0f, Utilities.Angle(Vector2.zero, new Vector2(1, 0)), 3);
        Assert.Equal(90f, Utilities.Angle(Vector2.zero, new Vector2(0, 1)), 3);
        Assert.Equal(270f, Utilities.Angle(Vector2.zero, new Vector2(0, -1)), 3);
        Assert.InRange(Utilities.GetUTCTimeAsMilliseconds() - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), -1000, 1000);
        // 129600000 ms is 1.5 days and converts to 1.
        Assert.Equal(1, Utilities.ConvertMillisecondsToDays(129600000));

        Assert.Equal((8, "Character"), (GameLayers.Character.Value, GameLayers.Character.ToString()));
        Assert.Equal((16, "Wall"), (GameLayers.Wall.Value, GameLayers.Wall.ToString()));
        Assert.Equal((18, "LaserBeam"), (GameLayers.LaserBeam.Value, GameLayers.LaserBeam.ToString()));

        var laser = new RangeWeaponData("Laser", RangeWeaponType.Laser, null, null, Vector2.one, 8, 1, 20, 15, 30, 15, 0.2f, 5, 50, 0.8f, 12);
        laser.remainingCoolDown = 0.1f;
        // The copy constructor makes a separate object. Changing the copy's ammo leaves the
        // original at 30, and remainingCoolDown starts at 0 in the copy instead of taking 0.1.
        var copy = new RangeWeaponData(laser);
        copy.ammo = 3;
        Assert.Equal((30, 0f, RangeWeaponType.Laser, 12f, 50), (laser.ammo, copy.remainingCoolDown, copy.type, copy.aimRange, copy.minDamagePergentage));
        var axe = new MeleeWeaponData("Axe", MeleeWeaponType.Axe, null, null, Vector2.one, 30, 2, 0.5f, 1.5f);
        var axeCopy = new MeleeWeaponData(axe);
        // The same holds for melee data: the original keeps damage 30.
        axeCopy.damage = 1;
        Assert.Equal((30, MeleeWeaponType.Axe, 0.5f), (axe.damage, axeCopy.type, axeCopy.coolDown));
    }

    [Fact]
    public void WebGlInventoryShowsBothSlots()
    {
        var root = new GameObject("InventoryWeb");
        root.SetActive(false);
        var inventory = root.AddComponent<WebGlInventory>();
        inventory.HandedWep = Child<Image>("HandedWep", root);
        inventory.InventoryContainer = new GameObject("InventoryContainer");
        inventory.InventoryContainer.transform.SetParent(root.transform, false);
        inventory.InventoryWep = Child<Image>("InventoryWep", inventory.InventoryContainer);
        // Instance is set when the root becomes active.
        root.SetActive(true);
        Assert.Same(inventory, WebGlInventory.Instance);

        Sprite axe = new Sprite { name = "Axe" }, laser = new Sprite { name = "Laser" };
        inventory.SetPrimary(axe);
        inventory.SetSecondary(laser);
        // SecondaryEnable shows or hides the inventory container, and reading it back reflects the
        // last value set.
        inventory.SecondaryEnable = true;
        Assert.Equal((axe, laser, true), (inventory.HandedWep.sprite, inventory.InventoryWep.sprite, inventory.InventoryContainer.activeSelf));
        inventory.SecondaryEnable = false;
        Assert.False(inventory.SecondaryEnable || inventory.InventoryContainer.activeSelf);
    }
}
