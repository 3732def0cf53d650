/*
 * Exercises the SpyGUI layout and widget library. Each test resets the engine, loads a scene that
 * creates a UIManager with a 1024 by 768 design size, and builds frames under its root. It then
 * advances frames and checks positions or the GUI draw calls recorded in GUI.Drawn. Placement
 * rules come from UIPositionParameter factories, and At turns left, top, width and height into
 * four of them. Later tests cover tooltips, z-order, XML save and load, and the property
 * animator's easing and looping.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SpyGUI;
using UnityEngine;
using Xunit;
using P = SpyGUI.UIPositionParameter;

public class GuiLibraryTests
{
    /// <summary>Loads a scene holding a UIManager as the Host's main menu does; frames are built after it.</summary>
    static UIFrame Load(Action build = null)
    {
        // Resetting first keeps scene objects and drawn items from an earlier test out of this
        // one; the scene is registered afresh on each call.
        Engine.Reset();
        Engine.RegisterScene("Gui", () =>
        {
            UIManager ui = new GameObject("UIManager").AddComponent<UIManager>();
            ui.defaultWidth = 1024;
            ui.defaultHeight = 768;
            ui.defaultSkin = new GUISkin();
            // build runs during the scene load after the UIManager exists, so objects it makes,
            // such as a camera, belong to the loaded scene.
            build?.Invoke();
        });
        Engine.LoadScene("Gui");
        return UIManager.RootObject;
    }

    // x, y, width and height at the given place from the parent's left and top edges.
    static P[] At(UIRegion parent, float x, float y, float w, float h, ScaleType scale = ScaleType.None)
    {
        // All four rules share one scale type, so passing ScaleType.VerticalScale scales position
        // and size alike.
        return new[] { P.AnchorToSideParameter(parent, AnchorSide.Left, AnchorToSideType.Inner, x, scale),
            P.AnchorToSideParameter(parent, AnchorSide.Top, AnchorToSideType.Inner, y, scale), P.SetWidth(w, scale), P.SetHeight(h, scale) };
    }

    /// <summary>
    /// Prints up to one decimal, so 312 reads "312" and 724.5 reads "724.5"; tests compare a whole
    /// rect as one string.
    /// </summary>
    static string R(Rect r) { return $"{r.x:0.#} {r.y:0.#} {r.width:0.#} {r.height:0.#}"; }
    static string R(UIRegion f) { return R(new Rect(f.X, f.Y, f.Width, f.Height)); }
    /// <summary>
    /// Keeps draw order and reports the texture name, or the text when there is no texture.
    /// </summary>
    static string[] Drawn(string kind) { return GUI.Drawn.Where(d => d.Kind == kind).Select(d => d.Texture ?? d.Text).ToArray(); }

    // GUI coordinates, origin top left.
    static void Mouse(float x, float y) { Input.MoveMouse(x, Screen.height - y); Engine.Frame(); }
    /// <summary>
    /// The move, the press and the release each get their own frame, so a click is seen over three
    /// frames.
    /// </summary>
    static void Click(float x, float y) { Mouse(x, y); Input.PressMouse(0); Engine.Frame(); Input.ReleaseMouse(0); Engine.Frame(); }

    /// <summary>
    /// The anchor is at 100, 50 and is 200 by 100; the frame is 40 by 20 and the offset is 10.
    /// Right inner gives x = 300 - 10 - 40 = 250, left outer gives x = 100 - 10 - 40 = 50, and
    /// bottom outer gives y = 150 + 10 = 160. The axis without a rule stays 0.
    /// </summary>
    [Theory]
    [InlineData(AnchorSide.Left, AnchorToSideType.Inner, "110 0")]
    [InlineData(AnchorSide.Right, AnchorToSideType.Inner, "250 0")]
    [InlineData(AnchorSide.Top, AnchorToSideType.Inner, "0 60")]
    [InlineData(AnchorSide.Bottom, AnchorToSideType.Inner, "0 120")]
    [InlineData(AnchorSide.Left, AnchorToSideType.Outer, "50 0")]
    [InlineData(AnchorSide.Right, AnchorToSideType.Outer, "310 0")]
    [InlineData(AnchorSide.Top, AnchorToSideType.Outer, "0 20")]
    [InlineData(AnchorSide.Bottom, AnchorToSideType.Outer, "0 160")]
    public void SideAnchorPlacesTheFrameInsideOrOutsideTheAnchorsEdge(AnchorSide side, AnchorToSideType type, string place)
    {
        UIFrame root = Load();
        UIFrame anchor = new UIFrame(root, At(root, 100, 50, 200, 100));
        UIFrame frame = new UIFrame(root, P.SetWidth(40, ScaleType.None), P.SetHeight(20, ScaleType.None), P.AnchorToSideParameter(anchor, side, type, 10));
        // Positions are computed during a frame, so nothing is read before Engine.Frame.
        Engine.Frame();

        Assert.Equal(place + " 40 20", R(frame));
    }

    [Fact]
    public void CentredScaledPictureAndLabelFollowAScreenSizeChange()
    {
        UIFrame root = Load();
        UIPictureBox panel = new UIPictureBox(root, P.AnchorToCenterParameter(root, AnchorToCenterType.Horizontal, 0),
            P.AnchorToCenterParameter(root, AnchorToCenterType.Vertical, 0), P.SetWidth(400, ScaleType.VerticalScale), P.SetHeight(300, ScaleType.VerticalScale));
        panel.Picture = new Texture("Panel", 4, 3);
        new UILabel(panel, P.FitTo(panel)).Text = "<b>Hello</b>";
        UIFrame corner = new UIFrame(root, P.AnchorToSideParameter(root, AnchorSide.Left, AnchorToSideType.Inner, 10, ScaleType.HorizontalScale),
            P.AnchorToSideParameter(root, AnchorSide.Top, AnchorToSideType.Inner, 10, ScaleType.VerticalScale),
            P.SetWidth(100, ScaleType.None), P.SetHeight(50, ScaleType.HorizontalScale));
        // At 1024 by 768 every scale is 1, so the panel is centred at (1024 - 400) / 2 = 312 and
        // (768 - 300) / 2 = 234.
        Engine.Frame();
        Assert.Equal("312 234 400 300", R(panel));
        Assert.Equal("10 10 100 50", R(corner));

        // At 2048 by 1152 the horizontal scale is 2 and the vertical scale 1.5, so the panel
        // becomes 600 by 450, centred at 724, 351. The corner's left offset doubles to 20 and its
        // top becomes 15; its fixed width stays 100 and its horizontally scaled height doubles to
        // 100.
        Screen.SetResolution(2048, 1152, false);
        Engine.Frame();

        Assert.Equal("724 351 600 450", R(panel));
        Assert.Equal("20 15 100 100", R(corner));
        // The picture is drawn before the child label, and every draw uses the panel's rect
        // because the label fits it; the bold markup is not in the recorded text.
        Assert.Equal(new[] { "Texture Panel 724 351 600 450", "Label  724 351 600 450", "Label Hello 724 351 600 450" },
            GUI.Drawn.Select(d => d.Kind + " " + (d.Texture ?? d.Text) + " " + R(d.Rect)));
    }

    [Fact]
    public void PictureButtonShowsEachStatesTextureAndClicks()
    {
        UIFrame root = Load();
        UIPictureButton button = new UIPictureButton(root, At(root, 100, 100, 200, 100));
        // Each render state gets a 100 by 40 texture named after the state, so the drawn name
        // shows which state is rendered.
        foreach (UIButton.UIButtonRenderState state in Enum.GetValues(typeof(UIButton.UIButtonRenderState)))
            button.AddTextureToRenderState(state, new Texture(state.ToString(), 100, 40));
        int clicks = 0;
        button.MouseClick += (s, e) => clicks++;
        var seen = new List<string>();

        Mouse(500, 500);
        seen.AddRange(Drawn("Texture"));
        // The texture is centred in the 200 by 100 button: 100 + (200 - 100) / 2 = 150 and 100 +
        // (100 - 40) / 2 = 130.
        Assert.Equal("150 130 100 40", R(GUI.Drawn[0].Rect));
        Mouse(150, 150);
        seen.AddRange(Drawn("Texture"));
        // Pressing shows MouseDown. Releasing while still hovering shows MouseOver again and
        // counts as one click.
        Input.PressMouse(0);
        Engine.Frame();
        seen.AddRange(Drawn("Texture"));
        Input.ReleaseMouse(0);
        Engine.Frame();
        seen.AddRange(Drawn("Texture"));
        Mouse(500, 500);
        seen.AddRange(Drawn("Texture"));

        Assert.Equal(new[] { "Normal", "MouseOver", "MouseDown", "MouseOver", "Normal" }, seen);
        Assert.Equal(1, clicks);
    }

    [Fact]
    public void EditBoxTakesTypingThroughItsControllerUpToMaxChars()
    {
        UIFrame root = Load();
        UIEditBox box = new UIEditBox(root, At(root, 100, 100, 300, 40)) { MaxChars = 5 };
        // The controller returns false for any text holding a digit, which refuses that edit.
        box.AttachOnChangeController(text => !text.Any(char.IsDigit));
        var changes = new List<string>();
        box.TextChanged += (s, e) => changes.Add(e.Text);

        // The click at 200, 120 falls inside the box, which spans 100 to 400 across and 100 to 140
        // down, and focuses it before typing.
        Click(200, 120);
        Input.Type("ab1cdefg");
        Engine.Frame();

        // Traced: "a" and "ab" pass and "ab1" is refused by the controller. c, d and e bring the
        // text to five characters, and f and g exceed MaxChars. TextChanged fires only for the
        // five accepted texts.
        Assert.Equal(new[] { "a", "ab", "abc", "abcd", "abcde" }, changes);
        Assert.Equal("abcde", box.Text);
        Assert.Equal(new[] { "abcde" }, Drawn("TextField"));
    }

    [Fact]
    public void InventoryItemDragsToAnEmptySlotAndGoesBackWhenTheSlotVetoes()
    {
        UIFrame root = Load();
        UIInventorySlot first = new UIInventorySlot(root, At(root, 100, 100, 64, 64));
        UIInventorySlot second = new UIInventorySlot(root, At(root, 300, 100, 64, 64));
        UIInventorySlot vetoing = new UIInventorySlot(root, At(root, 500, 100, 64, 64));
        UIInventorySlot third = new UIInventorySlot(root, At(root, 100, 300, 64, 64));
        // Returning false from ItemAttach vetoes a drop on this slot.
        vetoing.ItemAttach += (slot, it) => false;
        var attached = new List<UIInventorySlot>();
        second.ItemAttachDone += (slot, it) => attached.Add(slot);
        // The 48 by 48 item is centred in its 64 by 64 owner, 8 pixels in, at 108, 108.
        UIInventoryItem item = new UIInventoryItem(48, 48, first);

        Mouse(120, 120);
        Input.PressMouse(0);
        Engine.Frame();
        // While the button is held the item follows the mouse; it is only placed in a slot on
        // release.
        Mouse(530, 130);
        Assert.Equal("510 110 48 48", R(item));
        Input.ReleaseMouse(0);
        Engine.Frame();
        // The veto sends the item back to the slot it came from; the vetoing slot stays empty.
        Assert.Same(first, item.Owner);
        Assert.Same(item, first.CurrentItem);
        Assert.Null(vetoing.CurrentItem);
        Assert.Equal("108 108 48 48", R(item));

        Mouse(120, 120);
        Input.PressMouse(0);
        Engine.Frame();
        Mouse(330, 130);
        Input.ReleaseMouse(0);
        Engine.Frame();
        Assert.Same(second, item.Owner);
        Assert.Same(item, second.CurrentItem);
        Assert.Null(first.CurrentItem);
        // ItemAttachDone fired only for the accepted drop, and the item sits centred in the second
        // slot at 300 + 8.
        Assert.Equal(new[] { second }, attached);
        Assert.Equal("308 108 48 48", R(item));

        // It is picked up again from the slot that holds it.
        Mouse(320, 120);
        Input.PressMouse(0);
        Engine.Frame();
        Mouse(120, 320);
        Input.ReleaseMouse(0);
        Engine.Frame();
        Assert.Same(item, third.CurrentItem);
        Assert.Equal("108 308 48 48", R(item));
    }

    [Fact]
    public void RemovedRuleNoLongerPlacesItsRegionWhileItsAnchorStaysForTheOtherRule()
    {
        UIFrame root = Load();
        UIFrame right = new UIFrame(root, P.AnchorToSideParameter(root, AnchorSide.Right, AnchorToSideType.Inner, 100),
            P.AnchorToSideParameter(root, AnchorSide.Top, AnchorToSideType.Inner, 50), P.SetWidth(100, ScaleType.None), P.SetHeight(100, ScaleType.None));
        // The rule is kept in a variable because RemovePositionParameter is given this same
        // instance.
        P top = P.AnchorToSideParameter(right, AnchorSide.Bottom, AnchorToSideType.Outer, 0);
        UIFrame frame = new UIFrame(root, top, P.AnchorToSideParameter(right, AnchorSide.Left, AnchorToSideType.Inner, 0), P.SetWidth(40, ScaleType.None), P.SetHeight(20, ScaleType.None));
        Engine.Frame();
        // The right frame's x is 1024 - 100 - 100 = 824; the frame sits just below it at 50 + 100
        // = 150, with left edges aligned.
        Assert.Equal("824 150 40 20", R(frame));

        frame.RemovePositionParameter(top);
        Screen.SetResolution(2048, 768, false);
        Engine.Frame();

        // With the top rule gone nothing sets y, so it falls to 0. The left rule still follows the
        // anchor, now at 2048 - 200 = 1848.
        Assert.Equal("1848 0 40 20", R(frame));
    }

    [Fact]
    public void FrameWithoutAnOwnerIsDestroyedWithoutError()
    {
        Load();
        // The test passes as long as Destroy throws nothing; the cast selects the UIFrame owner
        // overload.
        new UIFrame((UIFrame)null, P.SetWidth(40, ScaleType.None), P.SetHeight(20, ScaleType.None)).Destroy();
    }

    [Fact]
    public void GameObjectHolderKeepsItsObjectUnderTheFramesCentre()
    {
        GameObject cube = null;
        UIFrame root = Load(() =>
        {
            new GameObject("Camera", typeof(Camera)).transform.position = new Vector3(0, 0, -10);
            cube = new GameObject("Cube");
            cube.transform.position = new Vector3(0, 0, 5);
        });
        // The frame's centre is 612 + 100 = 712 across and 184 + 100 = 284 down, which is 768 -
        // 284 = 484 in bottom-up screen y.
        new UIGameObjectHolder(root, At(root, 612, 184, 200, 200)) { HolderObject = cube };
        Engine.Frame();

        Vector3 screen = Camera.main.WorldToScreenPoint(cube.transform.position);
        // Only the screen x and y follow the frame; the cube keeps z = 5.
        Assert.Equal((712.0, 484.0, 5f), (Math.Round(screen.x, 2), Math.Round(screen.y, 2), cube.transform.position.z));
    }

    /// <summary>
    /// A page that labels itself with its name and logs "name on" and "name off" when activated and
    /// deactivated.
    /// </summary>
    class Page : UIDictionaryPage
    {
        readonly List<string> log;

        public Page(UIDictionary dictionary, string name, List<string> log) : base(dictionary, name)
        {
            this.log = log;
            new UILabel(this, P.FitTo(this)).Text = name;
        }

        public override void OnActivate() { log.Add(Name + " on"); }
        public override void OnDeactivate() { log.Add(Name + " off"); }
    }

    [Fact]
    public void DictionaryShowsOnePageAtATime()
    {
        UIFrame root = Load();
        UIDictionary dictionary = new UIDictionary(root, At(root, 100, 100, 300, 200));
        var log = new List<string>();
        new Page(dictionary, "Map", log);
        new Page(dictionary, "Notes", log);
        // The first page added is the one shown, and adding pages logs nothing, since the log
        // begins with "Map off".
        Engine.Frame();
        Assert.Equal(new[] { "Map" }, Drawn("Label"));

        dictionary.ShowPage("Notes");
        Engine.Frame();
        Assert.Equal(new[] { "Notes" }, Drawn("Label"));
        // A switch logs the old page's deactivation before the new page's activation.
        dictionary.ShowPage("Map");

        Assert.Equal(new[] { "Map off", "Notes on", "Notes off", "Map on" }, log);
    }

    [Fact]
    public void TooltipShowsAfterHoveringAndFadesInOnRealTime()
    {
        UIFrame root = Load();
        UIFrame frame = new UIFrame(root, At(root, 100, 100, 100, 50)) { TooltipPopupTime = 0.5f };
        UILabel tip = new UILabel(root, P.AnchorToSideParameter(frame, AnchorSide.Bottom, AnchorToSideType.Outer, 5),
            P.AnchorToSideParameter(frame, AnchorSide.Left, AnchorToSideType.Inner, 0), P.SetWidth(200, ScaleType.None), P.SetHeight(30, ScaleType.None));
        tip.Text = "Tip";
        frame.TooltipObject = tip;

        // The hover timer counts Time.deltaTime, so the game runs (timeScale 1) while hovering.
        Time.timeScale = 1;
        Mouse(150, 120);
        float hovered = 0.02f;
        // Each Engine.Frame is counted as 0.02 s, and the loop ends once the tip is enabled. The 1
        // s cap stops a tip that never shows from looping forever.
        for (; !tip.Enabled && hovered < 1; hovered += 0.02f)
        {
            Assert.Empty(Drawn("Label"));
            Engine.Frame();
        }
        Assert.InRange(hovered, 0.5f, 0.53f);
        Assert.Equal(new[] { "Tip" }, Drawn("Label"));
        // A tooltip starts fully transparent when shown.
        Assert.Equal(0f, tip.Alpha);

        // The fade runs on real time while the game is frozen.
        Time.timeScale = 0;
        Engine.Run(0.24f);
        // 0.24 s of real time gives 0.48, so the fade rises 2 per second and takes 0.5 s; after
        // 0.54 s alpha holds at 1.
        Assert.Equal(0.48f, tip.Alpha, 3);
        Engine.Run(0.3f);
        Assert.Equal(1f, tip.Alpha);
        Assert.Equal(new[] { "Tip" }, Drawn("Label"));
    }

    [Fact]
    public void ClickBringsAFrameToTheFront()
    {
        UIFrame root = Load();
        var clicked = new List<string>();
        foreach (string name in new[] { "Back", "Front" })
        {
            // Back covers 100 to 300 across and Front 200 to 400, both 100 to 200 down, so they
            // overlap from 200 to 300.
            UIPictureBox box = new UIPictureBox(root, At(root, name == "Back" ? 100 : 200, 100, 200, 100)) { Picture = new Texture(name, 1, 1) };
            box.MouseClick += (s, e) => clicked.Add(name);
        }

        // The first click at 250 is in the overlap and reaches Front, which was made last. The
        // click at 120 hits only Back and brings it forward, so the third click at 250 reaches
        // Back.
        Click(250, 150);
        Click(120, 150);
        Click(250, 150);

        Assert.Equal(new[] { "Front", "Back", "Back" }, clicked);
        // Frames draw back to front, so Back, now on top, is drawn last.
        Assert.Equal(new[] { "Front", "Back" }, Drawn("Texture"));
    }

    /// <summary>
    /// Lists every descendant depth first with its parent's name and rect, so comparing two lists
    /// checks hierarchy and layout together.
    /// </summary>
    static IEnumerable<string> Tree(UIFrame frame)
    {
        return frame.UIChildrenList.SelectMany(c => new[] { c.Name + " in " + frame.Name + ": " + R(c) }.Concat(Tree(c)));
    }

    [Fact]
    public void SavedLayoutLoadsIntoAFreshManager()
    {
        UIFrame root = Load();
        UIPictureBox panel = new UIPictureBox(root, P.AnchorToCenterParameter(root, AnchorToCenterType.Horizontal, 0),
            P.AnchorToCenterParameter(root, AnchorToCenterType.Vertical, 20, ScaleType.VerticalScale),
            P.SetWidth(400, ScaleType.VerticalScale), P.SetHeight(300, ScaleType.VerticalScale)) { Name = "Panel" };
        new UIPictureButton(panel, P.AnchorToSideParameter(panel, AnchorSide.Right, AnchorToSideType.Inner, 10),
            P.AnchorToSideParameter(panel, AnchorSide.Top, AnchorToSideType.Inner, 10), P.SetWidth(32, ScaleType.None), P.SetHeight(32, ScaleType.None)) { Name = "Close" };
        new UIFrame(root, P.AnchorToSideParameter(panel, AnchorSide.Right, AnchorToSideType.Outer, 5), P.AnchorToSideParameter(panel, AnchorSide.Top, AnchorToSideType.Inner, 0),
            P.AnchorToSideParameter(panel, AnchorSide.Bottom, AnchorToSideType.Inner, 0), P.SetWidth(100, ScaleType.None)) { Name = "Side" };
        UIDictionary book = new UIDictionary(panel, At(panel, 10, 40, 200, 100)) { Name = "Book" };
        new UIDictionaryPage(book, "Page");
        // The layout is saved at 1280 by 960, so scaled values differ from the design size.
        Screen.SetResolution(1280, 960, false);
        Engine.Frame();
        string[] saved = Tree(root).ToArray();
        string file = Path.GetTempFileName();
        try
        {
            UIManager.SaveToXml(file);
            // A fresh start: the ID counter begins again.
            typeof(UIObject).GetField("lastUniqueID", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
            // Reloading the scene creates a new, empty UIManager before the layout is read back.
            Engine.LoadScene("Gui");
            UIManager.LoadFromXml(file);
        }
        finally { File.Delete(file); }

        // Panel, Close, Side, Book and Page make the five entries.
        Assert.Equal(5, saved.Length);
        Assert.Equal(saved, Tree(UIManager.RootObject));
        UIFrame later = new UIFrame(UIManager.RootObject, P.FitTo(UIManager.RootObject));
        // With the counter reset to 0, this holds only if loading moved the ID counter past the
        // loaded IDs.
        Assert.True(later.UniqueID > UIManager.Instance.ObjectList.Keys.Where(id => id != later.UniqueID).Max());
    }

    class Target
    {
        public float Alpha { get; set; }
    }

    /// <summary>
    /// Animates Alpha from 10 to 20 over 1 s, after a reset so each test starts with a fresh
    /// animator.
    /// </summary>
    static Target Animate(EaseType ease, LoopType loop = LoopType.None)
    {
        Engine.Reset();
        Target target = new Target();
        PropertyAnimator.Instance().AnimateProperty(target, "Alpha",
            new AnimationParameters { StartValue = 10, EndValue = 20, Duration = 1, EaseType = ease, LoopType = loop });
        return target;
    }

    /// <summary>
    /// halfWay is the eased fraction at t = 0.5: easeInQuad gives 0.5² = 0.25, easeOutCubic gives 1
    /// - 0.5³ = 0.875, and easeInExpo gives 2^(10 × (0.5 - 1)) = 1/32. easeInBack is negative, so
    /// Alpha first dips below 10.
    /// </summary>
    [Theory]
    [InlineData(EaseType.linear, 0.5f)]
    [InlineData(EaseType.easeInQuad, 0.25f)]
    [InlineData(EaseType.easeOutCubic, 0.875f)]
    [InlineData(EaseType.easeOutSine, 0.7071068f)]
    [InlineData(EaseType.easeInExpo, 0.03125f)]
    [InlineData(EaseType.easeOutBounce, 0.765625f)]
    [InlineData(EaseType.easeInBack, -0.0876975f)]
    public void EaseShapesTheWayAndEndsAtEndValue(EaseType ease, float halfWay)
    {
        Target target = Animate(ease);
        Engine.Run(0.5f);
        Assert.Equal(10 + 10 * halfWay, target.Alpha, 3);
        // Running past the 1 s duration leaves Alpha exactly at EndValue.
        Engine.Run(0.52f);
        Assert.Equal(20f, target.Alpha);
    }

    /// <summary>
    /// After 1.3 s, None holds at 20. Loop has restarted and is 0.3 through, at 13. PingPong is
    /// heading back, at 20 - 3 = 17.
    /// </summary>
    [Theory]
    [InlineData(LoopType.None, 20f)]
    [InlineData(LoopType.Loop, 13f)]
    [InlineData(LoopType.PingPong, 17f)]
    public void LoopTypeDecidesWhatFollowsTheEnd(LoopType loop, float after1_3s)
    {
        Target target = Animate(EaseType.linear, loop);
        Engine.Run(1.3f);
        Assert.Equal(after1_3s, target.Alpha, 3);
    }
}
