// Stand-in for the Android Goodies plug-in (DeadMosquito.AndroidGoodies): a toast and the share
// sheet are each printed as one console line.
using System;

namespace DeadMosquito.AndroidGoodies
{
    public static class AndroidGoodiesMisc
    {
        public enum ToastLength { Short, Long }

        public static void ShowToast(string text, ToastLength length = ToastLength.Short) => Console.WriteLine("[toast] " + text);
    }

    public static class AndroidShare
    {
        public static void ShareText(string subject, string body, bool withChooser = true, string chooserTitle = "Share via...") =>
            Console.WriteLine($"[share] {subject}: {body}");
    }
}
