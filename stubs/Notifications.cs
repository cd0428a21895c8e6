// Stand-in for the package Microsoft.Toolkit.Uwp.Notifications (Windows toast notifications),
// compiled in its place when the build is not on Windows. A toast's lines go to the console.
using System;
using System.Collections.Generic;

namespace Microsoft.Toolkit.Uwp.Notifications
{
    public enum ToastActivationType
    {
        Protocol,
    }

    public class ToastNotification
    {
        public DateTimeOffset? ExpirationTime { get; set; }
    }

    public class ToastContentBuilder
    {
        private readonly List<string> _lines = new List<string>();

        public ToastContentBuilder AddText(string text)
        {
            _lines.Add(text);
            return this;
        }

        public ToastContentBuilder AddButton(string content, ToastActivationType activationType, string arguments)
        {
            _lines.Add($"[{content}] {arguments}");
            return this;
        }

        public void Show(Action<ToastNotification> customize)
        {
            var toast = new ToastNotification();
            customize?.Invoke(toast);
            Console.WriteLine("Toast (until " + toast.ExpirationTime + "): " + string.Join(" / ", _lines));
        }
    }
}
