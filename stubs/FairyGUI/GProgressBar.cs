// Stands in for FairyGUI: GProgressBar, GSlider and GScrollBar, components holding a value between
// min and max.
using System;

namespace FairyGUI
{
    public class GProgressBar : GComponent
    {
        double _min;
        double _max = 100;
        double _value = 50;

        public ProgressTitleType titleType;
        public bool reverse;

        public double min { get { return _min; } set { _min = value; Update(_value); } }
        public double max { get { return _max; } set { _max = value; Update(_value); } }

        public double value
        {
            get { return _value; }
            set { _value = value; Update(value); }
        }

        /// <summary>
        /// duration is ignored in this stub and the value changes at once. FairyGUI tweens toward
        /// the value over duration and returns a GTweener.
        /// </summary>
        public void TweenValue(double value, float duration) { this.value = value; }

        public void Update(double newValue)
        {
            if (GetChild("title") is GTextField tf)
            {
                // The percent is only capped at 1 in this stub, so a value below min gives a
                // negative percent. FairyGUI clamps it to the range 0 to 1 and also resizes the
                // bar, which this stub does not.
                double percent = _max == _min ? 0 : Math.Min((newValue - _min) / (_max - _min), 1);
                switch (titleType)
                {
                    case ProgressTitleType.Percent: tf.text = Math.Floor(percent * 100) + "%"; break;
                    case ProgressTitleType.ValueAndMax: tf.text = Math.Round(newValue) + "/" + Math.Round(_max); break;
                    case ProgressTitleType.Value: tf.text = Math.Round(newValue).ToString(); break;
                    case ProgressTitleType.Max: tf.text = Math.Round(_max).ToString(); break;
                }
            }
        }
    }

    public partial class GSlider : GComponent
    {
        double _min;
        double _max = 100;
        double _value = 50;

        public ProgressTitleType titleType;
        public bool reverse;
        public bool wholeNumbers;
        /// <summary>Whole numbers only, as wholeNumbers.</summary>
        public bool IntMode { get { return wholeNumbers; } set { wholeNumbers = value; } }
        public bool changeOnClick = true;
        public bool canDrag = true;

        public EventListener onChanged { get { return GetListener("onChanged"); } }
        public EventListener onGripTouchEnd { get { return GetListener("onGripTouchEnd"); } }

        public double min { get { return _min; } set { _min = value; } }
        public double max { get { return _max; } set { _max = value; } }

        public double value
        {
            get { return _value; }
            set { _value = Clamp(value); }
        }

        /// <summary>A value as the user drags it: clamped, rounded for whole numbers, then onChanged.</summary>
        internal void UserSetValue(double v)
        {
            v = Math.Max(MoveRange.x, Math.Min(MoveRange.y, Clamp(v)));
            if (wholeNumbers)
                v = Math.Round(v);
            if (v == _value)
                return;
            _value = v;
            onChanged.Call();
        }

        double Clamp(double v) { return Math.Max(_min, Math.Min(_max, v)); }
    }

    public class GScrollBar : GComponent
    {
        public float minSize;
        public bool gripDragging { get; private set; }

        /// <summary>
        /// Both setters are empty in this stub, so no grip moves or resizes. FairyGUI positions and
        /// sizes the grip from these fractions.
        /// </summary>
        public void SetScrollPerc(float value) { }
        public void SetDisplayPerc(float value) { }
    }
}
