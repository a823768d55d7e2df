// Plain stand-in for MMHOOK's On.* events that src/ uses: each hooked method runs the last hook
// added, which gets orig (the hook before it, down to the method's own body) and self.
using System.Collections.Generic;

namespace On.RoR2
{
    public static class CharacterBody
    {
        public delegate void orig_RecalculateStats(global::RoR2.CharacterBody self);
        public delegate void hook_RecalculateStats(orig_RecalculateStats orig, global::RoR2.CharacterBody self);
        static readonly List<hook_RecalculateStats> hooks = new List<hook_RecalculateStats>();
        public static event hook_RecalculateStats RecalculateStats { add => hooks.Add(value); remove => hooks.Remove(value); }

        internal static void Run(global::RoR2.CharacterBody self)
        {
            orig_RecalculateStats call = s => s.RecalculateStatsBody();
            foreach (var hook in hooks.ToArray()) { var orig = call; call = s => hook(orig, s); }
            call(self);
        }
    }
}

namespace On.RoR2.UI
{
    public static class HUD
    {
        public delegate void orig_Awake(global::RoR2.UI.HUD self);
        public delegate void hook_Awake(orig_Awake orig, global::RoR2.UI.HUD self);
        public delegate void orig_Update(global::RoR2.UI.HUD self);
        public delegate void hook_Update(orig_Update orig, global::RoR2.UI.HUD self);
        static readonly List<hook_Awake> awakeHooks = new List<hook_Awake>();
        static readonly List<hook_Update> updateHooks = new List<hook_Update>();
        public static event hook_Awake Awake { add => awakeHooks.Add(value); remove => awakeHooks.Remove(value); }
        public static event hook_Update Update { add => updateHooks.Add(value); remove => updateHooks.Remove(value); }

        internal static void RunAwake(global::RoR2.UI.HUD self)
        {
            orig_Awake call = s => s.AwakeBody();
            foreach (var hook in awakeHooks.ToArray()) { var orig = call; call = s => hook(orig, s); }
            call(self);
        }

        internal static void RunUpdate(global::RoR2.UI.HUD self)
        {
            // orig does nothing here because this HUD has no Update body of its own; in the game,
            // calling orig runs HUD.Update's own work.
            orig_Update call = s => { };
            foreach (var hook in updateHooks.ToArray()) { var orig = call; call = s => hook(orig, s); }
            call(self);
        }
    }
}
