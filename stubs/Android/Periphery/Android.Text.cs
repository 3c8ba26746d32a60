// Stands in for Android (Android.Text, Android.Text.Method, Android.Text.Style): plain text with its spans kept, no layout.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Android.Text
{
    /// <summary>Text that may carry spans.</summary>
    public interface ISpanned : Java.Lang.ICharSequence { }

    public interface ISpannable : ISpanned
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
    }

    /// <summary>Text that can be edited in place.</summary>
    public interface IEditable : ISpannable { }

    [Flags]
    public enum SpanTypes { ExclusiveExclusive = 33 }

    [Flags]
    public enum InputTypes { Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, TextVariationPassword = 0x80 }

    /// <summary>A string plus the spans set on it.</summary>
    public class SpannableString : Java.Lang.Object, ISpannable
    {
        readonly string text;
        public SpannableString(string source) { text = source ?? ""; }
        public IList<(Java.Lang.Object What, int Start, int End, SpanTypes Flags)> Spans { get; } = new List<(Java.Lang.Object, int, int, SpanTypes)>();
        public int Length() => text.Length;
        public char CharAt(int index) => text[index];
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
            => Spans.Add((what, start, end, flags));
        public IEnumerator<char> GetEnumerator() => text.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => text.GetEnumerator();
        public override string ToString() => text;
    }

    /// <summary>Arguments of TextView.TextChanged: the whole new text and the changed range.</summary>
    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after) { Text = text; Start = start; BeforeCount = before; AfterCount = after; }
        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
        public IEditable Editable { get; }
    }

    /// <summary>The paint a text view measures its text with.</summary>
    public class TextPaint : Android.Graphics.Paint { }

    public static class TextUtils
    {
        public enum TruncateAt { Start, Middle, End, Marquee }

        public static bool IsEmpty(string str) => string.IsNullOrEmpty(str);
    }

    public static class Html
    {
        /// <summary>The text of the HTML: tags dropped, &lt;br&gt; and paragraph ends made line breaks, entities decoded.</summary>
        public static ISpanned FromHtml(string source)
        {
            var s = Regex.Replace(source ?? "", @"<\s*br\s*/?\s*>", "\n", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"<\s*/\s*(p|div)\s*>", "\n\n", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"<[^>]*>", "");
            s = System.Net.WebUtility.HtmlDecode(s);
            return new SpannableString(s.TrimEnd('\n'));
        }
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod { }

    /// <summary>Lets the text scroll; nothing to do without a screen.</summary>
    public class ScrollingMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public ScrollingMovementMethod() { }
    }
}

namespace Android.Text.Style
{
    public class UnderlineSpan : Java.Lang.Object
    {
        public UnderlineSpan() { }
    }
}
