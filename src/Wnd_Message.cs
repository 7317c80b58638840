/*
 * A reusable FairyGUI message window that shows a prompt with buttons, a text input or a slider,
 * and reports the user's answer as a string through one stored callback. The static factories
 * create a window, set modal, and call UpdateShow, which stores the settings before OnShowUpdate
 * lays out controls from those fields. Clicking a main or close button calls the callback and sets
 * clicked before Close, so OnHide does not call it again; hiding any other way passes null. In
 * modes 1 and 2, OnUpdate keeps the confirm buttons disabled while the input is too short.
 */
using FairyGUI;
using System;
using System.Collections.Generic;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_Message : Window
{
	public UI_WindowMessage UIInfo;

	private string title;

	private string txt;

	private string promptText;

	private int bnt;

	private int mode;

	private int minlenght;

	private bool clicked;

	private Action<string> act;

	private Func<float, string> sliderDesc;

	protected override void OnInit()
	{
		this.UIInfo = UI_WindowMessage.CreateInstance();
		base.contentPane = this.UIInfo;
		// Button data tags each main button, 1 for m_n27 and m_n30 and 2 for m_n31; __clickMainBnt
		// reads these tags to choose what to send.
		this.UIInfo.m_n27.data = 1;
		this.UIInfo.m_n30.data = 1;
		this.UIInfo.m_n31.data = 2;
		this.UIInfo.m_n27.onClick.Add(__clickMainBnt);
		this.UIInfo.m_n30.onClick.Add(__clickMainBnt);
		this.UIInfo.m_n31.onClick.Add(__clickMainBnt);
		this.UIInfo.m_frame.m_n5.onClick.Add(__clickX);
		this.UIInfo.m_input.m_title.inputTextField.ValidateJumpTab = false;
		Center();
	}

	public static Wnd_Message Show(string promptText, int bnt = 0, Action<string> act = null, bool modal = false, string title = null, int mode = 0, int minlenght = 0, string txt = "")
	{
		Wnd_Message wnd_Message = new Wnd_Message();
		wnd_Message.modal = modal;
		wnd_Message.UpdateShow(promptText, bnt, act, title, mode, minlenght, txt);
		return wnd_Message;
	}

	public static Wnd_Message ShowSlider(string tit, int bnt = 0, Action<float> act = null, bool modal = false, Func<float, string> Desc = null, Func<float, bool> OkCon = null, float max = 100f)
	{
		Wnd_Message rs = new Wnd_Message();
		rs.modal = modal;
		// Mode 3 wraps the float callback in a string one; TryParse turns the sent text back into
		// a float and leaves 0 if parsing fails.
		rs.UpdateShow(string.Empty, bnt, delegate(string txt)
		{
			float result = 0f;
			float.TryParse(txt, out result);
			if (act != null)
			{
				act(result);
			}
		}, tit, 3);
		rs.UIInfo.m_n45.max = max;
		// Clearing onChanged drops old handlers. Desc and OkCon are also called once with 0 so the
		// label and OK state match the slider before it moves, overriding the enable that
		// UpdateShow set.
		rs.UIInfo.m_n45.onChanged.Clear();
		if (Desc != null)
		{
			rs.UIInfo.m_n45.onChanged.Add(delegate
			{
				rs.UIInfo.m_slidertxt.text = Desc((float)rs.UIInfo.m_n45.value);
			});
			rs.UIInfo.m_slidertxt.text = Desc(0f);
		}
		if (OkCon != null)
		{
			rs.UIInfo.m_n45.onChanged.Add(delegate
			{
				rs.UIInfo.m_n30.enabled = OkCon((float)rs.UIInfo.m_n45.value);
			});
			rs.UIInfo.m_n30.enabled = OkCon(0f);
		}
		return rs;
	}

	public static Wnd_Message ShowSchoolNamed(Action<string, string> act = null, bool changesuff = false)
	{
		Wnd_Message rs = new Wnd_Message();
		rs.modal = true;
		// Mode 2 with minimum length 1 keeps confirm disabled until a name is typed; the callback
		// gets the typed name plus the suffix button's current title.
		rs.UpdateShow(TFMgr.Get("门派名"), 1, delegate(string name)
		{
			if (act != null)
			{
				act(name, rs.UIInfo.m_SuffixBnt.title);
			}
		}, changesuff ? TFMgr.Get("选择后缀") : TFMgr.Get("创建门派"), 2, 1);
		rs.UIInfo.m_SuffixBnt.onClick.Clear();
		rs.UIInfo.m_SuffixBnt.onClick.Add(delegate
		{
			List<string> suffixs = SchoolMgr.Instance.GetSuffixs();
			Wnd_SelectCommon.Instance.Select(suffixs, delegate(List<int> select)
			{
				if (select != null)
				{
					// Only the first selected index is used.
					rs.UIInfo.m_SuffixBnt.title = suffixs[select[0]];
				}
			});
		});
		if (changesuff)
		{
			// When changing the suffix, the prefix is prefilled and the input locked, so only the
			// suffix can change.
			rs.UIInfo.m_input.text = SchoolMgr.Instance.Prefix;
			rs.UIInfo.m_input.enabled = false;
		}
		// Outside "cn" a null restrict lifts any limit; under "cn" input must match the pattern.
		if (TFMgr.Instance.Language != "cn")
		{
			rs.SetInputRestrict(null);
		}
		else
		{
			rs.SetInputRestrict("^[一-龥]*$");
		}
		return rs;
	}

	public Wnd_Message SetInputRestrict(string name)
	{
		this.UIInfo.m_input.m_title.restrict = name;
		return this;
	}

	public void SetInputLength(int l)
	{
		this.UIInfo.m_input.m_title.maxLength = l;
	}

	private void __clickMainBnt(EventContext context)
	{
		if (act != null)
		{
			GObject val = context.sender as GObject;
			// Mode 0 sends the button tag, for example "2" from m_n31. Mode 3 sends the slider
			// value for tag 1, else "0". Other modes send input text only for tag 1 and nothing
			// otherwise.
			if (mode == 0)
			{
				act(((int)val.data).ToString());
			}
			else if (mode == 3)
			{
				if ((int)val.data == 1)
				{
					act(this.UIInfo.m_n45.value.ToString());
				}
				else
				{
					act("0");
				}
			}
			else if ((int)val.data == 1)
			{
				act(this.UIInfo.m_input.text);
			}
		}
		// Set even without a callback, so OnHide will not send null.
		clicked = true;
		Close();
	}

	private void __clickX(EventContext context)
	{
		if (act != null)
		{
			act(null);
		}
		clicked = true;
		Close();
	}

	public void UpdateShow(string pt, int b = 0, Action<string> a = null, string tt = null, int m = 0, int ml = 0, string t = "", string tip = null)
	{
		txt = t;
		promptText = pt;
		title = tt;
		bnt = b;
		act = a;
		mode = m;
		minlenght = ml;
		ShowOrUpdate();
		// The tip is set after ShowOrUpdate, since OnShowUpdate hides it.
		this.UIInfo.m_tip.visible = !string.IsNullOrEmpty(tip);
		this.UIInfo.m_n55.text = tip;
		this.UIInfo.m_n30.enabled = true;
	}

	protected override void OnUpdate()
	{
		if (mode == 1 || mode == 2)
		{
			// With minlenght 1 and empty input, 0 >= 1 fails and both buttons disable.
			bool flag = this.UIInfo.m_input.text.Length >= minlenght;
			this.UIInfo.m_n27.enabled = flag;
			this.UIInfo.m_n30.enabled = flag;
		}
		base.OnUpdate();
	}

	protected override void OnShowUpdate(params object[] objs)
	{
		this.UIInfo.m_tip.visible = false;
		clicked = false;
		// The frame button acts as close only when bnt is above 0, and m_hasClose shows it only
		// when bnt is 2.
		if (bnt > 0)
		{
			base.closeButton = this.UIInfo.m_frame.m_n5;
		}
		else
		{
			base.closeButton = null;
		}
		this.UIInfo.m_input.enabled = true;
		this.UIInfo.m_n27.enabled = true;
		this.UIInfo.m_n30.enabled = true;
		this.UIInfo.m_Mode.selectedIndex = mode;
		this.UIInfo.m_Btn.selectedIndex = bnt;
		this.UIInfo.m_frame.m_hasClose.selectedIndex = ((bnt == 2) ? 1 : 0);
		this.UIInfo.m_input.m_title.promptText = promptText;
		if (!string.IsNullOrEmpty(txt))
		{
			// The message area uses txt when given, else promptText.
			this.UIInfo.m_text.text = GameDefine.GetFixedStory(null, txt);
		}
		else
		{
			this.UIInfo.m_text.text = GameDefine.GetFixedStory(null, promptText);
		}
		this.UIInfo.m_input.text = txt;
		if (!string.IsNullOrEmpty(title))
		{
			this.UIInfo.m_frame.text = title;
		}
		else
		{
			this.UIInfo.m_frame.text = TFMgr.Get("消息");
		}
	}

	public void Close()
	{
		Hide();
		// Both content and window are disposed, so a closed window cannot be shown again.
		this.UIInfo.Dispose();
		Dispose();
	}

	protected override void OnHide()
	{
		// A null answer marks dismissal without a choice.
		if (!clicked && act != null)
		{
			act(null);
		}
	}

	/// <summary>
	/// The button layouts that Show's bnt picks, by name.
	/// </summary>
	public static class WindowTypes
	{
		/// <summary>No buttons: a progress note that its caller closes.</summary>
		public const int NoWnd = 0;

		/// <summary>One button to acknowledge.</summary>
		public const int Notice = 1;

		/// <summary>Yes and no; yes answers "1".</summary>
		public const int Confirm = 2;
	}
}
