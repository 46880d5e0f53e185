// Stand-in of AndroidX Fragment (activity, fragments, manager with replace and back stack) for running the app off-device.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace AndroidX.Fragment.App;

public class FragmentActivity : Activity
{
    public FragmentActivity() => SupportFragmentManager = new(this);
    public FragmentManager SupportFragmentManager { get; }

    // Saved fragments come back once the activity's own OnCreate has made its views.
    protected override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        // Saved fragments come back only on a later turn of the main looper, after the activity
        // has resumed; AndroidX restores them within FragmentActivity.onCreate.
        if (savedInstanceState != null) Device.Post(() => SupportFragmentManager.Restore(savedInstanceState));
    }

    protected override void OnResume() { base.OnResume(); SupportFragmentManager.Dispatch(true); }
    protected override void OnPause() { SupportFragmentManager.Dispatch(false); base.OnPause(); }
    protected override void OnDestroy() { SupportFragmentManager.Clear(); base.OnDestroy(); }
    protected override void OnSaveInstanceState(Bundle outState) { base.OnSaveInstanceState(outState); SupportFragmentManager.Save(outState); }
    public override void OnBackPressed() { if (!SupportFragmentManager.PopBackStackImmediate()) base.OnBackPressed(); }
}

public class Fragment : Java.Lang.Object
{
    internal bool Created, Resumed;
    internal Bundle State;
    public FragmentActivity Activity { get; internal set; }
    public Context Context => Activity;
    public Resources Resources => Activity?.Resources;
    public View View { get; internal set; }
    public virtual void OnCreate(Bundle savedInstanceState) { }
    public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
    public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
    public virtual void OnResume() { }
    public virtual void OnPause() { }
    public virtual void OnSaveInstanceState(Bundle outState) { }
    public virtual void OnDestroyView() { }
}

public class FragmentManager(FragmentActivity activity) : Java.Lang.Object
{
    const string Key = "android:fragments";
    readonly Dictionary<int, Fragment> _shown = new();
    readonly Stack<(int Container, Fragment Previous)> _back = new();
    internal IEnumerable<Fragment> Shown => _shown.Values.ToArray();
    public FragmentTransaction BeginTransaction() => new(this);
    public void PopBackStack() => Device.Post(() => PopBackStackImmediate());

    public bool PopBackStackImmediate()
    {
        if (!_back.TryPop(out var entry)) return false;
        Show(entry.Container, entry.Previous);
        return true;
    }

    internal void Commit(int container, Fragment fragment, bool addToBackStack)
    {
        if (addToBackStack) _back.Push((container, _shown.GetValueOrDefault(container)));
        Show(container, fragment);
    }

    // The fragment shown in the container loses its view; the new one gets a view, with its saved state if it was made from one.
    void Show(int container, Fragment fragment)
    {
        var box = activity.FindViewById<ViewGroup>(container) ?? throw new ArgumentException($"No view found for id 0x{container:x}");
        if (_shown.Remove(container, out var old))
        {
            Dispatch(old, false);
            // The replaced fragment only loses its view, even when no back stack entry holds it;
            // AndroidX would also destroy and detach such a fragment.
            old.OnDestroyView();
            box.RemoveView(old.View);
        }
        if (fragment == null) return;
        _shown[container] = fragment;
        fragment.Activity = activity;
        var state = fragment.State;
        fragment.State = null;
        if (!fragment.Created) { fragment.Created = true; fragment.OnCreate(state); }
        box.AddView(fragment.View = fragment.OnCreateView(LayoutInflater.From(activity), box, state));
        fragment.OnViewCreated(fragment.View, state);
        Dispatch(fragment, activity.Resumed);
    }

    static void Dispatch(Fragment fragment, bool resume)
    {
        if (fragment.Resumed == resume) return;
        fragment.Resumed = resume;
        if (resume) fragment.OnResume(); else fragment.OnPause();
    }

    internal void Dispatch(bool resume) { foreach (var fragment in Shown) Dispatch(fragment, resume); }
    internal void Clear() { foreach (var container in _shown.Keys.ToArray()) Show(container, null); }

    // Shown fragments and back stack entries are saved with their own state, and made anew from it.
    internal void Save(Bundle state) => state.Map[Key] =
        (_shown.Select(p => (p.Key, Save(p.Value))).ToList(), _back.Reverse().Select(e => (e.Container, Save(e.Previous))).ToList());

    static Bundle Save(Fragment fragment)
    {
        if (fragment == null) return null;
        var saved = new Bundle();
        fragment.OnSaveInstanceState(saved);
        saved.Map[Key] = fragment.GetType();
        return saved;
    }

    internal void Restore(Bundle state)
    {
        if (state.Map.GetValueOrDefault(Key) is not (List<(int, Bundle)> shown, List<(int, Bundle)> back)) return;
        static Fragment Make(Bundle saved)
        {
            if (saved == null) return null;
            var fragment = (Fragment)Activator.CreateInstance((Type)saved.Map[Key]);
            fragment.State = saved;
            return fragment;
        }
        foreach (var (container, saved) in back) _back.Push((container, Make(saved)));
        foreach (var (container, saved) in shown) Show(container, Make(saved));
    }
}

public class FragmentTransaction(FragmentManager manager) : Java.Lang.Object
{
    (int Container, Fragment Fragment) _replace;
    bool _addToBackStack;
    /// <summary>
    /// A second Replace in the same transaction overwrites the first here, where AndroidX keeps and
    /// runs every operation.
    /// </summary>
    public FragmentTransaction Replace(int containerViewId, Fragment fragment) { _replace = (containerViewId, fragment); return this; }
    public FragmentTransaction AddToBackStack(string name) { _addToBackStack = true; return this; }
    /// <summary>
    /// Always returns 0, unlike AndroidX, which returns the back stack entry's id after
    /// AddToBackStack and a negative number otherwise.
    /// </summary>
    public int Commit() { Device.Post(() => manager.Commit(_replace.Container, _replace.Fragment, _addToBackStack)); return 0; }
}
