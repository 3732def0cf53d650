/*
 * A Unity component that owns the root frame and drives the whole UI every frame. The first
 * instance to wake becomes Instance, sizes the root frame to the screen and derives scale values
 * from screen size over default size. Update records left presses and screen resizes, rewrites the
 * root's size parameters on a resize and recomputes the regions, then runs the frame tree's mouse
 * and update passes. OnGUI draws the tree and routes left presses and releases. Bring-to-front
 * requests are queued and applied after both passes, and save and load write and rebuild the
 * frames and parameters as XML.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using SpyGUI;

public class UIManager : MonoBehaviour
{
     #region Singleton
    /// <summary>
    /// Set once by the first Awake; the static helpers below read it, so they throw before any
    /// UIManager has woken.
    /// </summary>
    public static UIManager Instance { get; private set; }
    #endregion

    #region Public Events

    public delegate void ScreenSizeChangeEventHandler(object sender, EventArgs eventArgs);

    /// <summary>
    /// Raised from Update after a resize, once the regions have been recomputed.
    /// </summary>
    public event ScreenSizeChangeEventHandler ScreenSizeChange;
    #endregion

    #region Public Variables

    /// <summary>
    /// Where the left button last went down, with y counted from the top of the screen.
    /// </summary>
    private float mouseLeftButtonDownX;
    private float mouseLeftButtonDownY;

    /// <summary>
    /// The design size; scale values are the screen size divided by these, so they must be
    /// non-zero.
    /// </summary>
    public float defaultWidth;
    public float defaultHeight;


    public GUISkin defaultSkin;

    public static bool ShowAllBoxes { get; set; }

    #endregion

    #region Private Variables

    private float lastWidth;
    private float lastHeight;


    /// <summary>
    /// Kept so a resize can change their value instead of rebuilding the root's parameters.
    /// </summary>
    private UIPositionParameter widthParameter;
    private UIPositionParameter heightParameter;


    /// <summary>
    /// Current screen size over the default size: a 960 wide screen with defaultWidth 1920 gives
    /// 0.5.
    /// </summary>
    private float horizontalScaleValue = 1.0f;
    private float verticalScaleValue = 1.0f;

    public static UIFrame RootObject
    {
        get { return Instance.rootUIObject; }
    }

    private UIFrame rootUIObject;


    private float lastMouseX = 1;
    private float lastMouseY = -1;


    /// <summary>
    /// Frames waiting to move to the front of their owner's children.
    /// </summary>
    private List<UIFrame> bringToFrontList = new List<UIFrame>();

    #endregion

    #region Public Properties

    public static float VerticalScaleValue { get { return Instance.verticalScaleValue; } }

    public static float HorizontalScaleValue { get { return Instance.horizontalScaleValue; } }


    public static float MouseLeftButtonDownX { get { return Instance.mouseLeftButtonDownX; } }

    public static float MouseLeftButtonDownY { get { return Instance.mouseLeftButtonDownY; } }


    /// <summary>
    /// The frame the last left press landed on; null after a release or after a press on nothing.
    /// </summary>
    internal static UIFrame MouseDownObject { get; set; }

    public static float DefaultWidth { get { return Instance.defaultWidth; } }
    public static float DefaultHeight { get { return Instance.defaultHeight; } }

    #endregion

    #region Public Functions

    public static void AddFrame(UIObject frame)
    {
        // Dictionary.Add throws on an ID that is already present.
        Instance.ObjectList.Add(frame.UniqueID, frame);
    }
    
    public Dictionary<int, SpyGUI.UIObject> ObjectList = new Dictionary<int, UIObject>();
    #endregion

    #region Utlity Functions

    /// <summary>
    /// Brings the frame to the front, enables it and fades its Alpha from 0 to 1 linearly over half
    /// a second.
    /// </summary>
    internal static void ShowToolTip(UIFrame toolTipObject)
    {
        toolTipObject.BringToFront();
        toolTipObject.Enabled = true;

        AnimationParameters parameters = new AnimationParameters();
        parameters.Duration = 0.5f;
        parameters.StartValue = 0;
        parameters.EndValue = 1;
        parameters.EaseType = EaseType.linear;

        PropertyAnimator.Instance().AnimateProperty(toolTipObject, "Alpha", parameters);
    }
    #endregion

    #region Utility Functions

    internal static void BringToFront(UIFrame frame)
    {
        // The frame is only queued here; BringObjectsToFront moves it at the end of Update or
        // OnGUI.
        Instance.bringToFrontList.Add(frame);
    }

    internal static void BringObjectsToFront()
    {
        // Each queued frame goes to index 0, the front, so the last one queued ends up first:
        // queuing A then B leaves B at 0 and A at 1. Frames without an owner stay where they are.
        foreach (var item in Instance.bringToFrontList)
        {
            if (item.Owner != null)
            {
                item.Owner.UIChildrenList.Remove(item);
                item.Owner.UIChildrenList.Insert(0, item);
            }
        }
        Instance.bringToFrontList.Clear();
    }
    #endregion

    #region Unity functions

    private void Awake()
    {
        // A later UIManager leaves the existing Instance and root in place.
        if (Instance != null) return;

        Instance = this;

        lastWidth = Screen.width;
        lastHeight = Screen.height;


        // The root's size comes from these two parameters, which Update rewrites on a resize.
        widthParameter = UIPositionParameter.SetWidth(lastWidth, ScaleType.None);
        heightParameter = UIPositionParameter.SetHeight(lastHeight, ScaleType.None);

        horizontalScaleValue = lastWidth / defaultWidth;
        verticalScaleValue = lastHeight / defaultHeight;

        rootUIObject = new UIFrame(null, new UIPositionParameter[] { 
            widthParameter, 
            heightParameter, 
        });

        rootUIObject.Skin = defaultSkin;

        rootUIObject.Name = "root";

        MouseDownObject = null;

        ShowAllBoxes = false;

        rootUIObject.RelativeX = 0;
        rootUIObject.RelativeY = 0;
    }


    void Update()
    {

        if (Input.GetMouseButtonDown(0))
        {
            // y is flipped to count from the top, matching the coordinates OnGUI passes to the
            // mouse controllers.
            mouseLeftButtonDownX = Input.mousePosition.x;
            mouseLeftButtonDownY = Screen.height - Input.mousePosition.y;
        }

        bool screenWidthChanged = false;
        bool screenHeightChanged = false;
        if (Screen.width != lastWidth)
        {

            lastWidth = Screen.width;
            screenWidthChanged = true;
            // A size set this way lasts only until the recompute below, which takes the size from
            // the rewritten parameters.
            rootUIObject.Width = Screen.width;
        }
        if (Screen.height != lastHeight)
        {
            lastHeight = Screen.height;
            screenHeightChanged = true;
            rootUIObject.Height = Screen.height;
        }

        if (screenWidthChanged || screenHeightChanged)
        {
            widthParameter.value = lastWidth;
            heightParameter.value = lastHeight;

            horizontalScaleValue = lastWidth / defaultWidth;
            verticalScaleValue = lastHeight / defaultHeight;

            // Invalidates and recomputes every region anchored, directly or through others, to the
            // root against the new size and scales, before ScreenSizeChange handlers run.
            rootUIObject.SetNonUpdatedWithChildren();
            if (screenWidthChanged && screenHeightChanged)
            {
                rootUIObject.UpdatePositionParameters();
            }
            else if (screenWidthChanged)
            {
                rootUIObject.UpdatePositionParameters();
            }
            else if (screenHeightChanged)
            {
                rootUIObject.UpdatePositionParameters();
            }

            if (ScreenSizeChange != null)
                ScreenSizeChange(this, EventArgs.Empty);
        }

        lastMouseX = Input.mousePosition.x;
        lastMouseY = Input.mousePosition.y;

        rootUIObject.MouseEnterLeaveController(false);
        rootUIObject.Update(true, null);

        // Applied after the frame tree's update pass has finished.
        UIManager.BringObjectsToFront();
    }

 
    void OnGUI()
    {
        // The skin is reassigned on every GUI event.
        rootUIObject.Skin = defaultSkin;

        rootUIObject.OnGUI();

        Input.eatKeyPressOnTextFieldFocus = false;

        // Only MouseDown and MouseUp do any work; every other event type passes through.
        switch (Event.current.type)
        {
            case EventType.ScrollWheel:
                {

                    break;
                }
            case EventType.ContextClick:
                {

                    break;
                }
            case EventType.KeyUp:
                {

                    break;
                }
            case EventType.KeyDown:
                {

                    break;
                }
            case EventType.ExecuteCommand:
                {

                    break;
                }
            case EventType.Repaint:
                {

                    break;
                }

            case EventType.MouseDrag:
                {
                    break;

                }
            case EventType.MouseDown:
                {
                    // Input.GetMouseButtonDown limits this to the left button, in the frame in
                    // which it went down.
                    if (Input.GetMouseButtonDown(0))
                    {
                        // Hit-tests in top-origin coordinates. OnMouseDown fires only when the hit
                        // frame differs from the one already held, and it receives Unity's raw
                        // mouse position with y counted from the bottom.
                        var result = rootUIObject.MouseDownController(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
                        if (result != null)
                        {
                            if (result != MouseDownObject)
                                result.OnMouseDown(new MouseEventArgs(0, Input.mousePosition.x, Input.mousePosition.y));
                        }

                        // Stored even when null, so a press on empty space clears the held frame.
                        MouseDownObject = result;

                    }
                    break;
                }

            case EventType.MouseMove:
                {
                    break;
                }
            case EventType.MouseUp:
                {
                    if (Input.GetMouseButtonUp(0))
                    {
                        // MouseUpController receives top-origin coordinates like the hit test, and
                        // the held frame is then cleared.
                        rootUIObject.MouseUpController(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
                        MouseDownObject = null;
                    }

                    break;
                }


            case EventType.DragExited:
                {
                    break;
                }

            case EventType.DragPerform:
                {

                    break;
                }



            case EventType.DragUpdated:
                {
                    break;
                }
            case EventType.Ignore:
                {
                    break;
                }
            case EventType.Layout:
                {

                    break;
                }
            case EventType.Used:
                {
                    break;
                }
            case EventType.ValidateCommand:
                {
                    break;
                }


        }

        rootUIObject.RenderController();

        // Queued front requests are applied after rendering, so the new order shows from the next
        // GUI event.
        UIManager.BringObjectsToFront();
    }

    #endregion
    #region Save-Load
    /// <summary>
    /// Writes the default size and two sections: RootObject from the structure pass of the root's
    /// SaveToXml, and PositionParameters from its parameter pass. XmlDocument.Save overwrites an
    /// existing file.
    /// </summary>
    public static void SaveToXml(string fileName)
    {
        XmlDocument xmlDocument = new XmlDocument();
        XmlElement xmlRoot = xmlDocument.CreateElement("UIManager");

        XmlAttribute defWidthAttribute = xmlDocument.CreateAttribute("defaultWidth");
        defWidthAttribute.Value = DefaultWidth.ToString();
        xmlRoot.SetAttributeNode(defWidthAttribute);

        XmlAttribute defHeightAttribute = xmlDocument.CreateAttribute("defaultHeight");
        defHeightAttribute.Value = DefaultHeight.ToString();
        xmlRoot.SetAttributeNode(defHeightAttribute);

        xmlDocument.AppendChild(xmlRoot);


        XmlElement rootObjectNode = xmlDocument.CreateElement("RootObject");
        RootObject.SaveToXml(rootObjectNode, xmlDocument, false);
        xmlRoot.AppendChild(rootObjectNode);

        XmlElement positionParametersRoot = xmlDocument.CreateElement("PositionParameters");
        RootObject.SaveToXml(positionParametersRoot, xmlDocument, true);
        xmlRoot.AppendChild(positionParametersRoot);

        xmlDocument.Save(fileName);
    }
    /// <summary>
    /// Rebuilds the saved frames as plain UIFrames under RootObject, which stands for the saved
    /// root: each keeps its saved ID, owner, place among its siblings and position parameters.
    /// The current root keeps its own parameters.
    /// </summary>
    public static void LoadFromXml(string filename)
    {
        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.Load(filename);
        XmlElement xmlRoot = xmlDocument.DocumentElement;

        // Only the default size comes from the file; the scales are recomputed from it and the
        // last seen screen size.
        Instance.defaultWidth = Convert.ToSingle(xmlRoot.Attributes["defaultWidth"].Value);
        Instance.defaultHeight = Convert.ToSingle(xmlRoot.Attributes["defaultHeight"].Value);
        Instance.horizontalScaleValue = Instance.lastWidth / Instance.defaultWidth;
        Instance.verticalScaleValue = Instance.lastHeight / Instance.defaultHeight;

        // Frames come in document order, each owner before its children and siblings front-first;
        // the first is the saved root. A subclass may wrap its UIFrame element, as
        // UIDictionaryPage does.
        XmlNodeList frameNodes = xmlRoot["RootObject"].SelectNodes(".//UIFrame");
        // Throws if the file holds no UIFrame; the ID sits on the UIObject element inside the
        // first frame's UIRegion element.
        int rootID = Convert.ToInt32(frameNodes[0]["UIRegion"]["UIObject"].Attributes["ID"].Value);

        // The saved root's ID points at RootObject while loading, then gets its old entry back.
        UIObject previousObject;
        bool hadPreviousObject = Instance.ObjectList.TryGetValue(rootID, out previousObject);
        Instance.ObjectList[rootID] = RootObject;

        // Starts at 1 to skip the saved root, whose children attach to the current root through
        // the ID mapping above.
        for (int i = 1; i < frameNodes.Count; ++i)
        {
            UIFrame frame = new UIFrame(frameNodes[i]);
            // The indexer replaces any object already holding this ID instead of throwing, as
            // AddFrame would.
            Instance.ObjectList[frame.UniqueID] = frame;
            // Appending keeps the saved front-first sibling order.
            frame.Owner.UIChildrenList.Add(frame);
        }

        foreach (XmlNode parameterNode in xmlRoot["PositionParameters"].ChildNodes)
        {
            UIPositionParameter parameter = UIPositionParameter.LoadFromXml(parameterNode);
            if (parameter.owner != RootObject)
            {
                // AddPositionParameter re-sorts, invalidates and recomputes the owner on each
                // call.
                parameter.owner.AddPositionParameter(parameter);
            }
        }

        if (hadPreviousObject)
            Instance.ObjectList[rootID] = previousObject;
        else
            Instance.ObjectList.Remove(rootID);
    }

 
    /// <summary>
    /// SetAttributeNode replaces any attribute of the same name already on node.
    /// </summary>
    public static void SetAttribute(string name, string value, XmlElement node, XmlDocument document)
    {
        XmlAttribute attribute = document.CreateAttribute(name);
        attribute.Value = value;
        node.SetAttributeNode(attribute);
    }
    #endregion 
}
