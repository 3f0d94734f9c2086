// Stand-in for XNA 3.1's Microsoft.Xna.Framework.GamerServices (Xbox sign-in, marketplace and system
// dialogs), which MonoGame lacks. There is no sign-in or marketplace service here: nobody is signed in,
// the game is in trial mode, and the system dialogs are written to the console.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon { None, Error, Warning, Alert }

    public abstract class Gamer
    {
        static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        public string Gamertag { get; protected set; }

        public static SignedInGamerCollection SignedInGamers { get { return signedInGamers; } }
    }

    public class GamerPrivileges
    {
        /// <summary>No marketplace: nobody may buy.</summary>
        public bool AllowPurchaseContent { get { return false; } }
    }

    public class SignedInGamer : Gamer
    {
        readonly GamerPrivileges privileges = new GamerPrivileges();

        /// <summary>Only tests sign a gamer in, through SignedInGamerCollection.SignIn.</summary>
        internal SignedInGamer(string gamertag, bool isGuest)
        {
            Gamertag = gamertag;
            IsGuest = isGuest;
        }

        public bool IsGuest { get; private set; }
        /// <summary>There is no Live service.</summary>
        public bool IsSignedInToLive { get { return false; } }
        public GamerPrivileges Privileges { get { return privileges; } }
    }

    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        public GamerCollection(IList<T> list) : base(list) { }
    }

    public class SignedInGamerCollection : GamerCollection<SignedInGamer>
    {
        readonly SignedInGamer[] byIndex = new SignedInGamer[4];

        public SignedInGamerCollection() : base(new List<SignedInGamer>()) { }

        /// <summary>The gamer signed in on that pad, or null; indexes past the four pads have nobody.</summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get { return (int)index >= 0 && (int)index < byIndex.Length ? byIndex[(int)index] : null; }
        }

        /// <summary>For tests: signs a gamer in on a pad (null signs it out).</summary>
        public SignedInGamer SignIn(PlayerIndex index, string gamertag)
        {
            if (byIndex[(int)index] != null)
                Items.Remove(byIndex[(int)index]);
            byIndex[(int)index] = gamertag == null ? null : new SignedInGamer(gamertag, false);
            if (byIndex[(int)index] != null)
                Items.Add(byIndex[(int)index]);
            return byIndex[(int)index];
        }
    }

    /// <summary>A plain game component: there are no gamer services to pump.</summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public static class Guide
    {
        static bool simulateTrialMode = true;

        /// <summary>The purchase check: unpaid (trial) unless a test sets SimulateTrialMode to false.</summary>
        public static bool IsTrialMode { get { return simulateTrialMode; } }

        /// <summary>For tests only; nothing in the program sets it.</summary>
        public static bool SimulateTrialMode { get { return simulateTrialMode; } set { simulateTrialMode = value; } }

        /// <summary>True only while a stand-in dialog is being shown.</summary>
        public static bool IsVisible { get; private set; }

        /// <summary>There is no marketplace here: the dialog is written to the console.</summary>
        public static void ShowMarketplace(PlayerIndex player) { Show("Marketplace", "There is no marketplace here (" + player + ")."); }

        /// <summary>There is no sign-in service here: the dialog is written to the console.</summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            Show("Sign in", "There is no sign-in service here (" + paneCount + " pane" + (onlineOnly ? ", online accounts only" : "") + ").");
        }

        static void Show(string title, string text)
        {
            IsVisible = true;
            Console.WriteLine("[" + title + "] " + text);
            IsVisible = false;
        }

        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            return BeginShowMessageBox(title, text, buttons, focusButton, icon, callback, state);
        }

        /// <summary>Writes the dialog to the console and completes with the focus button.</summary>
        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Show(title, text + " (" + string.Join(" | ", buttons) + ")");
            return Complete(new GuideResult(state, (int?)focusButton), callback);
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return (int?)((GuideResult)result).Value;
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return BeginShowStorageDeviceSelector(callback, state);
        }

        /// <summary>Completes with the machine's one storage device.</summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            return Complete(new GuideResult(state, StorageDevice.Local), callback);
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return (StorageDevice)((GuideResult)result).Value;
        }

        static IAsyncResult Complete(GuideResult result, AsyncCallback callback)
        {
            if (callback != null)
                callback(result);
            return result;
        }

        sealed class GuideResult : IAsyncResult
        {
            public GuideResult(object state, object value) { AsyncState = state; Value = value; }
            public object Value { get; private set; }
            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }
}
