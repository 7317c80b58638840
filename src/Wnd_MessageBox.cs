/*
 * Builds grouped views of the messages held by MessageMgr and draws them into one of two FairyGUI
 * virtual lists: the slide-out box list (m_n2 of m_n108) while _IsOpen is set, or the game-main
 * side list (m_msg) while it is not. UpdateMessage clears every container and sends each message
 * through AddMessageItem, which groups it by importance level and attribute _Type or collects it
 * into one of two shared removed groups. ShowMessageItem then flattens the groups into a list, and
 * setting numItems makes the active list call OnRenderItem per row. OnRenderItem recycles row
 * widgets through a queue pool and lays out a header with optional children or a flat stack. Click
 * handlers toggle fold flags, hide messages from the side list, or point the camera at a message's
 * target. OnInit must run before UpdateMessage, because the dictionaries are created there.
 */
using FairyGUI;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld;
using static XiaWorld.MessageMgr;
using XiaWorld.UI.InGame;


public class Wnd_MessageBox : Window
{
    private static Wnd_MessageBox _Instance;
    /// <summary>
    /// Borrowed from the game-main UI in OnInit and used as this window's contentPane, so this
    /// window has no pane of its own.
    /// </summary>
    private UI_MessageWindowBox _MessageWindowBox;
    private UI_WindowGameMain _GameMainUIInfo;
    /// <summary>
    /// Static, so one open/closed state is shared by every instance; it decides which containers
    /// AddMessageItem fills and which renderer draws.
    /// </summary>
    private static bool _IsOpen;

    /// <summary>
    /// Resolved through UILogicMgr on every access; the _Instance field is not consulted.
    /// </summary>
    public static Wnd_MessageBox Instance
    {
        get { return UILogicMgr.GetWindow<Wnd_MessageBox>(); }
    }

    /// <summary>
    /// Expansion toggles for the two shared removed groups, flipped by OnOpenItem and read when
    /// those header rows render.
    /// </summary>
    private bool _IsOpenRemoveMessage;
    private bool _IsOpenRemoveChain;
    /// <summary>
    /// Flat row sources indexed directly by the list renderers; row i of a list draws entry i of
    /// its list.
    /// </summary>
    private List<MessageItemData> box_MessageItems = new List<MessageItemData>();
    private List<MessageItemData> side_MessageItems = new List<MessageItemData>();
    /// <summary>
    /// Reused group objects that collect removed messages in both states; they are cleared on each
    /// update and are only ever shown in the box list.
    /// </summary>
    private MessageItemData m_RemoveMessage = new MessageItemData();
    private MessageItemData m_RemoveChain = new MessageItemData();
    /// <summary>
    /// Groups keyed by importance level and then by attribute _Type; box groups are filled only
    /// while open, side groups only while closed.
    /// </summary>
    private Dictionary<Message_ImportanceLevel, Dictionary<string, MessageItemData>> box_MessageItemDic = new Dictionary<Message_ImportanceLevel, Dictionary<string, MessageItemData>>();
    /// <summary>
    /// 数据容器
    /// </summary>
    private Dictionary<Message_ImportanceLevel, Dictionary<string, MessageItemData>> side_MessageItemDic = new Dictionary<Message_ImportanceLevel, Dictionary<string, MessageItemData>>();
    /// <summary>
    /// Must run after Wnd_GameMain has built its UI, since both lists and the pane are taken from
    /// Wnd_GameMain.Instance.UIInfo.
    /// </summary>
    protected override void OnInit()
    {
         _GameMainUIInfo = Wnd_GameMain.Instance.UIInfo;
        _MessageWindowBox = Wnd_GameMain.Instance.UIInfo.m_n108;
        contentPane = _MessageWindowBox;
        _MessageWindowBox.m_n2.itemRenderer = MessageWindowBoxOnRenderItem;
        _MessageWindowBox.m_n2.scrollItemToViewOnClick = false;
        _MessageWindowBox.m_n2.needChangeScrollPos = false;
        // The list's data holds a bool that the renderers pass to OnRenderItem as isFold; true
        // lets groups of three or more collapse under a header.
        _MessageWindowBox.m_n2.data = true;
        // Virtual mode reuses row components while scrolling, which is why OnRenderItem rebuilds
        // each row from scratch.
        _MessageWindowBox.m_n2.SetVirtual();

        _GameMainUIInfo.m_msg.itemRenderer = GameMainUIInfoOnRenderItem;
        _GameMainUIInfo.m_msg.scrollItemToViewOnClick = false;
        _GameMainUIInfo.m_msg.opaque = false;
        _GameMainUIInfo.m_msg.needChangeScrollPos = false;
        _GameMainUIInfo.m_msg.data = true;
        _GameMainUIInfo.m_msg.SetVirtual();
        // The closed position is wherever the pane sits in the layout, and the open position only
        // moves x to 0, so the field defaults are replaced here.
        _ClosePosition = _MessageWindowBox.position;
        _OpenPosition = new Vector3(0, _ClosePosition.y, _ClosePosition.z);
        _MessageWindowBox.m_n5.onClick.Add(OpenMessageBox); 
        //初始化数据容器
        box_MessageItemDic[Message_ImportanceLevel.Other] = new Dictionary<string, MessageItemData>();
        box_MessageItemDic[Message_ImportanceLevel.Warning] = new Dictionary<string, MessageItemData>();
        box_MessageItemDic[Message_ImportanceLevel.Notice] = new Dictionary<string, MessageItemData>();
        box_MessageItemDic[Message_ImportanceLevel.Tip] = new Dictionary<string, MessageItemData>();


        // AddMessageItem indexes these dictionaries by attribute._ImportanceLevel, so only these
        // four levels have a container.
        side_MessageItemDic[Message_ImportanceLevel.Other] = new Dictionary<string, MessageItemData>();
        side_MessageItemDic[Message_ImportanceLevel.Warning] = new Dictionary<string, MessageItemData>();
        side_MessageItemDic[Message_ImportanceLevel.Notice] = new Dictionary<string, MessageItemData>();
        side_MessageItemDic[Message_ImportanceLevel.Tip] = new Dictionary<string, MessageItemData>();
    }

    /// <summary>
    /// Guarded because while closed box_MessageItems stays empty, and a refresh of the box list
    /// (OnOpenItem refreshes both) would otherwise index past its end.
    /// </summary>
    private void MessageWindowBoxOnRenderItem(int index, GObject item)
    {
        if (_IsOpen)
        {
            OnRenderItem(index, item, (bool) _MessageWindowBox.m_n2.data, box_MessageItems, false);
        }
    }

    /// <summary>
    /// Mirror of the box renderer: side_MessageItems is only filled while closed.
    /// </summary>
    private void GameMainUIInfoOnRenderItem(int index, GObject item)
    {
        if (!_IsOpen)
        {
            OnRenderItem(index, item, (bool) _GameMainUIInfo.m_msg.data, side_MessageItems, true);
        }
    }

    /// <summary>
    /// Pool of row widgets shared by both lists; MessageItemPush returns widgets here and
    /// GetMessageItem takes them out again.
    /// </summary>
    Queue<UI_MessageItem> MsgItemCache = new Queue<UI_MessageItem>();

    /// <summary>
    /// A pooled widget is made visible again, otherwise a new one is created from the InGame
    /// package; either way the caller must parent it.
    /// </summary>
    private UI_MessageItem GetMessageItem()
    {
        if (MsgItemCache.Count > 0)
        {
            UI_MessageItem item = MsgItemCache.Dequeue();
            item.visible = true;
            return item;
        }
        else
        {
            UI_MessageItem item = UIPackage.CreateObject("InGame", "MessageItem") as UI_MessageItem;
            return item;
        }
    }

    /// <summary>
    /// Stops the remind transition and hides the widget so a reused row does not keep flashing; it
    /// does not unparent it, which OnRenderItem does afterwards.
    /// </summary>
    private void MessageItemPush(UI_MessageItem item)
    {
        MsgItemCache.Enqueue(item);
        item.GetTransition("remind").Stop();
        item.visible = false;
    }

    /// <summary>
    /// Rebuilds one row for a group in one of three layouts: a removed-group header, a flat stack
    /// of every message, or a fold header with optional children. An empty group returns before any
    /// child is touched.
    /// </summary>
    private void OnRenderItem(int index, GObject item, bool isFold, List<MessageItemData> MessageItems, bool isMainUI)
    {
        MessageItemData itemData = MessageItems[index];
        UI_MessageComponent _MessageComponent = item as UI_MessageComponent;
        if (itemData.messageDatas.Count == 0)
        {
            return;
        }

        MessageData firstData = itemData.messageDatas[0];
        MessageAttribute firstAttribute;
        string firstContext;
        GetMessageInfo(firstData, out firstAttribute, out firstContext);

        // Children are returned to the pool while still attached and only then removed, so no
        // widget is left outside both the pool and a list.
        foreach (UI_MessageItem temp in _MessageComponent.m_n2.GetChildren())
        {
            MessageItemPush(temp);
        }

        foreach (UI_MessageItem temp in _MessageComponent.m_n3.GetChildren())
        {
            MessageItemPush(temp);
        }

        _MessageComponent.m_n2.RemoveChildren();
        _MessageComponent.m_n3.RemoveChildren();
        _MessageComponent.m_n3.opaque = false;

        UI_MessageItem uI_MessageItem = _MessageComponent.m_n1;
        uI_MessageItem.m_Mode.selectedIndex = isMainUI ? 1 : 0;
        // The child flag marks rows that can expand: removed groups and groups of three or more
        // messages.
        uI_MessageItem.m_ChildFlag.visible = (itemData.messageDatas.Count >= 3) || firstData._IsRemove;
        uI_MessageItem.data = itemData;
        uI_MessageItem.onClick.Add(OnOpenItem);
        uI_MessageItem.onRightClick.Add(OnRightItem);
        uI_MessageItem.tooltips = firstAttribute._TipDesc;
        // The row starts at header height; the branches below enlarge it when they add children.
        _MessageComponent.SetSize(_MessageComponent.width, uI_MessageItem.height);

        if (firstData._IsRemove)
        {
            uI_MessageItem.visible = true;
            uI_MessageItem.m_n4.visible = false;
            if (firstAttribute._RemoveType == Message_RemoveType.Chain)
            { 
                // The label shows the group count, and the m_Open controller mirrors the matching
                // toggle.
                uI_MessageItem.m_n6.text = string.Format(TFMgr.Get("过期事件({0})"), itemData.messageDatas.Count);
                uI_MessageItem.m_Open.selectedIndex = _IsOpenRemoveChain ? 1 : 0;
                if (_IsOpenRemoveChain)
                {
                    for (int i = 0; i < itemData.messageDatas.Count; i++)
                    {
                        UI_MessageItem temp = GetMessageItem();
                        _MessageComponent.m_n3.AddChild(temp);
                        temp.m_Mode.selectedIndex = isMainUI ? 1 : 0;
                        SetData(firstAttribute, temp, itemData.messageDatas[i]);
                        SetShow(itemData.messageDatas[i], temp, null, true);
                    }
                    // Row height becomes the fitted child container plus the header, e.g. five
                    // children of 40 each give 200 plus the header height.
                    _MessageComponent.m_n3.ResizeToFit(_MessageComponent.m_n3.numChildren);
                    _MessageComponent.SetSize(_MessageComponent.width, _MessageComponent.m_n3.height + _MessageComponent.m_n1.height);
                }
            }
            else
            {
                uI_MessageItem.m_n6.text = string.Format(TFMgr.Get("过期消息({0})"), itemData.messageDatas.Count);
                uI_MessageItem.m_Open.selectedIndex = _IsOpenRemoveMessage ? 1 : 0;
                if (_IsOpenRemoveMessage)
                {
                    for (int i = 0; i < itemData.messageDatas.Count; i++)
                    {
                        UI_MessageItem temp = GetMessageItem();
                        _MessageComponent.m_n3.AddChild(temp);
                        temp.m_Mode.selectedIndex = isMainUI ? 1 : 0;
                        SetData(firstAttribute, temp, itemData.messageDatas[i]);
                        SetShow(itemData.messageDatas[i], temp, null, true);
                    }
                    _MessageComponent.m_n3.ResizeToFit(_MessageComponent.m_n3.numChildren);
                    _MessageComponent.SetSize(_MessageComponent.width, _MessageComponent.m_n3.height + _MessageComponent.m_n1.height);
                }
            }
           
        }
        else
        {
            // Flat layout is used for groups under three messages, when folding is off, and always
            // for chain messages, so chain messages never fold.
            if (itemData.messageDatas.Count < 3 || !isFold || firstAttribute._RemoveType == Message_RemoveType.Chain)
            {
                uI_MessageItem.visible = false;

                _MessageComponent.m_n3.ResizeToFit(_MessageComponent.m_n3.numChildren);
                // Heights use the header height set above. For a height of 40, lineGap 5 and 3
                // messages: (40+5)*3-5 = 130, and rows sit at offsets 0, 45 and 90 from m_n2.
                int lineGap = isMainUI ? _GameMainUIInfo.m_msg.lineGap : _MessageWindowBox.m_n2.lineGap;
                float height = (_MessageComponent.height + lineGap) * itemData.messageDatas.Count - lineGap;
                for (int i = 0; i < itemData.messageDatas.Count; i++)
                {
                    UI_MessageItem temp = GetMessageItem();
                    _MessageComponent.m_n2.AddChild(temp);
                    temp.m_Mode.selectedIndex = isMainUI ? 1 : 0;
                    temp.SetPosition(uI_MessageItem.x, _MessageComponent.m_n2.y + (_MessageComponent.height + lineGap) * i, uI_MessageItem.z);
                    SetData(firstAttribute, temp, itemData.messageDatas[i]);
                    SetShow(itemData.messageDatas[i], temp);
                }

                _MessageComponent.SetSize(_MessageComponent.width, _MessageComponent.m_n3.height + height);
            }
            else
            {
                uI_MessageItem.visible = true;
                // The header shows the newest message's whole context with the group count
                // appended, e.g. "(4)".
                uI_MessageItem.m_n6.text = firstData.GetWholeContext(string.Format("({0})", itemData.messageDatas.Count), true);
                uI_MessageItem.m_Open.selectedIndex = firstAttribute._IsOpen ? 1 : 0;
                SetShow(firstData, uI_MessageItem, itemData);
                // The header tooltip passes true, so TooltipsData uses the whole context rather
                // than the short description.
                uI_MessageItem.SetTooltip(TooltipsData, new object[] { firstData, true });
                if (firstAttribute._IsOpen)
                {
                    for (int i = 0; i < itemData.messageDatas.Count; i++)
                    {
                        UI_MessageItem temp = GetMessageItem();
                        _MessageComponent.m_n3.AddChild(temp);
                        temp.m_Mode.selectedIndex = isMainUI ? 1 : 0;
                        SetData(firstAttribute, temp, itemData.messageDatas[i]);
                        SetShow(itemData.messageDatas[i], temp, null, true);
                    }
                }
                _MessageComponent.m_n3.ResizeToFit(_MessageComponent.m_n3.numChildren);
                _MessageComponent.SetSize(_MessageComponent.width, _MessageComponent.m_n3.height + _MessageComponent.m_n1.height);
            }
        }
    }

    /// <summary>
    /// Pooled widgets were removed from their lists, so they are disposed here explicitly before
    /// the window itself.
    /// </summary>
    public override void Dispose()
    {
        while (MsgItemCache.Count > 0)
        {
            UI_MessageItem item = MsgItemCache.Dequeue();
            item.Dispose();
        }


        base.Dispose();
    }

    /// <summary>
    /// Binds one message to a row. data3 restarts at 0 because LookAtMsgThings uses it as a cycling
    /// index into the message's _ThingID list.
    /// </summary>
    private void SetData(MessageAttribute attribute, UI_MessageItem uI_MessageItem, MessageData message, bool isTip = false)
    {
        uI_MessageItem.data = message;
        uI_MessageItem.data3 = 0;
        uI_MessageItem.onClick.Add(OnLeftClickItem);
        uI_MessageItem.onRightClick.Add(OnRightClickItem);
        uI_MessageItem.SetTooltip(TooltipsData, new object[] { message, isTip });


        uI_MessageItem.m_n6.text = message.GetDesc(string.Empty, true);
    }

    /// <summary>
    /// arg2 is the object[] { MessageData, bool } set through SetTooltip; the bool chooses whole
    /// context over short description, and the attribute's _TipDesc follows after a line break.
    /// </summary>
    private string TooltipsData(GObject arg1, object arg2)
    {
        object[] data = arg2 as object[];
        MessageData message = data[0] as MessageData;
        string tooltips = null;
        if ((bool)data[1])
        {
            tooltips = string.Format("{0}{1}\n{2}", message.GetTimeDes(),  message.GetWholeContext(string.Empty, false), MessageMgr.Instance.m_mapMsgArtb[message._AttributID]._TipDesc);
        }
        else
        {
            tooltips = string.Format("{0}{1}\n{2}", message.GetTimeDes(), message.GetDesc(string.Empty, false), MessageMgr.Instance.m_mapMsgArtb[message._AttributID]._TipDesc);
        }

        return tooltips;
    }

    /// <summary>
    /// The remind animation plays only on the first render after a message arrives, because _IsNew
    /// is cleared here. A fold header also passes its group so every member is cleared and children
    /// do not replay it.
    /// </summary>
    public void SetShow(MessageData message, UI_MessageItem messageitem, MessageItemData itemdata = null, bool isChild = false)
    {
        MessageAttribute attribute = MessageMgr.Instance.m_mapMsgArtb[message._AttributID];
        if (message._IsNew)
        {
            messageitem.GetTransition("remind").Play();
            message._IsNew = false;
            message._IsNewChain = attribute._RemoveType == Message_RemoveType.Chain;
            if (itemdata != null)
            {
                foreach (var temp in itemdata.messageDatas)
                {
                    temp._IsNew = false;
                }
            }

        }

        if (!isChild)
        {
            messageitem.m_n4.visible = true;
            if (string.IsNullOrEmpty(message._Icon))
            {
                // Without a custom icon the level controller takes the attribute's importance
                // level, or the message's own _Level when the attribute is Other; index 3 is used
                // for custom icons.
                messageitem.m_n4.m_level.selectedIndex = (int)(attribute._ImportanceLevel == Message_ImportanceLevel.Other ? message._Level : attribute._ImportanceLevel);
            }
            else
            {
                messageitem.m_n4.m_level.selectedIndex = 3;
                messageitem.m_n4.icon = message._Icon;
            }
        }
        else
        {
            messageitem.m_n4.visible = false;
        }

        // If the chain box is already showing, a new chain message writes its text there at once;
        // ShowChainTxt clears _IsNewChain, so the error mark below ends hidden.
        if (attribute._RemoveType == Message_RemoveType.Chain && message._IsNewChain && Wnd_ChainEventBox_Msg.Instance.isShowing)
        {
            ShowChainTxt(message);
        }

        messageitem.m_error.visible = (attribute._RemoveType == Message_RemoveType.Chain && message._IsNewChain);
    }

    /// <summary>
    /// A group of messages drawn as one list row; messageDatas[0] decides the header's text, icon
    /// and layout.
    /// </summary>
    public class MessageItemData
    {
        public bool _isOpen;
        public bool _isNew;
        public bool _isHead;
        public List<MessageData> messageDatas = new List<MessageData>();
    }

    /// <summary>
    /// Right-clicking a header marks the whole group _OnlyBox, so the rebuild leaves it out of the
    /// side list while the box list still shows it.
    /// </summary>
    private void OnRightItem(EventContext context)
    {
        GObject obj = context.sender as GObject;
        MessageItemData itemData = obj.data as MessageItemData;
        for (int i = 0; i < itemData.messageDatas.Count; i++)
        {
            itemData.messageDatas[i]._OnlyBox = true;
        }

        UpdateMessage();
    }

    /// <summary>
    /// Only fold flags change here, so refreshing both lists is enough without rebuilding groups;
    /// the _IsOpen guards let only the active list redraw.
    /// </summary>
    private void OnOpenItem(EventContext context)
    {
        GObject obj = context.sender as GObject;
        MessageItemData itemData = obj.data as MessageItemData;
        MessageData data = itemData.messageDatas[0];
        MessageAttribute attribute;
        string context2;
        GetMessageInfo(data, out attribute, out context2);
        if (data._IsRemove)
        {
            if (attribute._RemoveType == Message_RemoveType.Chain)
            {
                _IsOpenRemoveChain = !_IsOpenRemoveChain;
            }
            else
            {
                _IsOpenRemoveMessage = !_IsOpenRemoveMessage;
            }
        }
        else
        {
            // The fold flag lives on the attribute returned by GetMessageInfo, which OnRenderItem
            // reads back for the group's first message.
            attribute._IsOpen = !attribute._IsOpen;
        }

        _MessageWindowBox.m_n2.RefreshVirtualList();
        _GameMainUIInfo.m_msg.RefreshVirtualList();
    }

    private void OnLeftClickItem(EventContext context)
    {
        UI_MessageItem item = context.sender as UI_MessageItem;
        LookAtMsgThings(item);
    }

    /// <summary>
    /// Chain and Remove messages ignore right-clicks. Others are hidden from the side list, and
    /// Lookover messages are also removed from MessageMgr before the rebuild.
    /// </summary>
    private void OnRightClickItem(EventContext context)
    {
        GObject obj = context.sender as GObject;
        MessageData data = obj.data as MessageData;
        MessageAttribute attribute;
        string context2;
        GetMessageInfo(data, out attribute, out context2);
        if (attribute._RemoveType == Message_RemoveType.Chain || attribute._RemoveType == Message_RemoveType.Remove)
        {
            return;
        }

        data._OnlyBox = true;
        if (attribute._RemoveType == Message_RemoveType.Lookover)
        {
            MessageMgr.Instance.RemoveMessage(data);
        }

        UpdateMessage();
    }


    /// <summary>
    /// A positive _TKey takes priority over thing ids. Otherwise each click targets the next id:
    /// with three ids, data3 goes 0, 1, 2, 0.
    /// </summary>
    public void LookAtMsgThings(UI_MessageItem _MessageItem)
    {
        MessageData data = _MessageItem.data as MessageData;
        if (data == null)
        {
            return;
        }

        MessageAttribute attribute;
        string context2;
        GetMessageInfo(data, out attribute, out context2);
        if (data._TKey > 0)
        {
            MapCamera.Instance.LookKey(data._TKey);
        }
        else if (data._ThingID.Count > 0)
        {
            Thing thing = ThingMgr.Instance.FindThingByID(data._ThingID[(int)_MessageItem.data3]);
            // A thing that fails the AtG, IsHide or IsValid checks is skipped, but the index still
            // advances.
            if ((thing != null && thing.AtG) && (thing.IsHide == false && thing.IsValid))
            {
                // Selection is skipped in IndividualCommand mode, while the camera still moves.
                if (UILogicMgr.Instance.GetCurMode().Mode != g_emUILogicMode.IndividualCommand)
                {
                    UILogicMode_Select.Instance.SelectThing(thing);
                }

                MapCamera.Instance.LookKey(thing.Key);
            }

            if ((int)_MessageItem.data3 < data._ThingID.Count - 1)
            {
                _MessageItem.data3 = (int)_MessageItem.data3 + 1;
            }
            else
            {
                _MessageItem.data3 = 0;
            }
        }

        // Clicking a chain message clears its error mark and opens the chain box with its text.
        if (attribute._RemoveType == Message_RemoveType.Chain)
        {
            _MessageItem.m_error.visible = false;
            Wnd_ChainEventBox_Msg.Instance.Show();
            ShowChainTxt(data);
        }

        // Logs both strings when the row text no longer matches the message's current description.
        if (_MessageItem.m_n6.text != data.GetDesc(string.Empty, true))
        {
            Debug.Log(_MessageItem.m_n6.text + "_" + data.GetDesc(string.Empty, true));
        }
    }

    /// <summary>
    /// Builds rich text with one block per chain event: a centered black time line, then the
    /// tab-indented text. Literal \n sequences become a newline plus a tab.
    /// </summary>
    private void ShowChainTxt(MessageData data)
    {
        data._IsNewChain = false;
        string result = string.Empty;
        string demandTxt = string.Empty;
        foreach (ChainEventData chainEvent in data._ChainEvents)
        {
            // Events with an _EventID use that attribute's _Desc as a template and replace [TXT]
            // with the event's demand text; others use the demand text directly.
            if (chainEvent._EventID > -1)
            {
                demandTxt = MessageMgr.Instance.m_mapMsgArtb[chainEvent._EventID]._Desc.Replace("\\n", "\n\t");
                result += string.Format("[align=center][color=#000000]{0}[/color][/align]\n\t{1}\n\n", chainEvent._TimeStr, demandTxt.Replace("[TXT]", chainEvent._ChainDemandTXT));
            }
            else
            {
                demandTxt = chainEvent._ChainDemandTXT.Replace("\\n", "\n\t");
                result += string.Format("[align=center][color=#000000]{0}[/color][/align]\n\t{1}\n\n", chainEvent._TimeStr, demandTxt);
            }
        }

        Wnd_ChainEventBox_Msg.Instance.SetContext(result);
    }


   /// <summary>
   /// Defaults only; OnInit replaces both from the pane's layout position.
   /// </summary>
   private Vector3 _ClosePosition = new Vector3(-247, 215, 0);
   private Vector3 _OpenPosition = new Vector3(0, 215, 0);
    /// <summary>
    /// The rebuild is needed because containers are filled only for the active list, so switching
    /// sides leaves the other list with no data.
    /// </summary>
    private void OpenMessageBox(EventContext context)
    {
        _IsOpen = !_IsOpen;
        if (_IsOpen)
        {
            _MessageWindowBox.TweenMove(_OpenPosition, 0.2f);
        }
        else
        {
            _MessageWindowBox.TweenMove(_ClosePosition, 0.2f);
        }

        UpdateMessage();
    }

    /// <summary>
    /// Returns early until OnInit has assigned the box, since the dictionaries do not exist before
    /// then.
    /// </summary>
    public void UpdateMessage()
    {
        if (Instance._MessageWindowBox == null)
        {
            return;
        }

        box_MessageItemDic[Message_ImportanceLevel.Warning].Clear();
        box_MessageItemDic[Message_ImportanceLevel.Notice].Clear();
        box_MessageItemDic[Message_ImportanceLevel.Tip].Clear();
        box_MessageItemDic[Message_ImportanceLevel.Other].Clear();
        side_MessageItemDic[Message_ImportanceLevel.Warning].Clear();
        side_MessageItemDic[Message_ImportanceLevel.Notice].Clear();
        side_MessageItemDic[Message_ImportanceLevel.Tip].Clear();
        side_MessageItemDic[Message_ImportanceLevel.Other].Clear();
        box_MessageItems.Clear();
        side_MessageItems.Clear();
        m_RemoveMessage.messageDatas.Clear();
        m_RemoveChain.messageDatas.Clear();
        foreach (MessageData message in MessageMgr.Instance.m_mapLevelMsg)
        {
            AddMessageItem(message);
        }

        ShowMessageItem();
    }

    /// <summary>
    /// Removed groups are added only to the box list, after all normal groups, chain before others.
    /// Setting numItems makes the list re-render its rows.
    /// </summary>
    private void ShowMessageItem()
    {
        if (_IsOpen)
        {
            foreach (var itemDic in box_MessageItemDic)
            {
                foreach (var item in itemDic.Value)
                {
                    box_MessageItems.Add(item.Value);
                }
            }

            if (m_RemoveChain.messageDatas.Count > 0)
            {
                box_MessageItems.Add(m_RemoveChain);
            }

            if (m_RemoveMessage.messageDatas.Count > 0)
            {
                box_MessageItems.Add(m_RemoveMessage);
            }
            Instance._MessageWindowBox.m_n2.numItems = box_MessageItems.Count;
            
        }
        else
        {
            foreach (var itemDic in side_MessageItemDic)
            {
                foreach (var item in itemDic.Value)
                {
                    side_MessageItems.Add(item.Value);
                }
            }
            Instance._GameMainUIInfo.m_msg.numItems = side_MessageItems.Count;
        }
    }

    /// <summary>
    /// Removed messages join a shared group in either state. The rest join the group for their
    /// level and type in the active container, and _OnlyBox messages are dropped only from the side
    /// list.
    /// </summary>
    private void AddMessageItem(MessageData data)
    {
        MessageAttribute attribute;
        string context;
        GetMessageInfo(data, out attribute, out context);
        MessageItemData itemData = new MessageItemData();
        MessageItemData itemData_Side = new MessageItemData();
        if (data._IsRemove)
        {
            if (attribute._RemoveType == Message_RemoveType.Chain)
            {
                m_RemoveChain.messageDatas.Insert(0, data);
            }
            else
            {
                m_RemoveMessage.messageDatas.Insert(0, data);
            }
        }
        else if (_IsOpen)
        {
            if (!box_MessageItemDic[attribute._ImportanceLevel].TryGetValue(attribute._Type, out itemData))
            {
                itemData = new MessageItemData();
                box_MessageItemDic[attribute._ImportanceLevel][attribute._Type] = itemData;
            }
            // Inserting at 0 puts the last message visited from m_mapLevelMsg first, so it drives
            // the header and the group's _isNew.
            itemData.messageDatas.Insert(0, data);
            itemData._isNew = data._IsNew;
        }
        else
        {
            if (!data._OnlyBox)
            {
                if (!side_MessageItemDic[attribute._ImportanceLevel].TryGetValue(attribute._Type, out itemData_Side))
                {
                    itemData_Side = new MessageItemData();
                    side_MessageItemDic[attribute._ImportanceLevel][attribute._Type] = itemData_Side;
                }
                itemData_Side.messageDatas.Insert(0, data);
                itemData_Side._isNew = data._IsNew;
            }
           
        }
    }
}
