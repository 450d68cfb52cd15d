// The host's part, played by this example: a small game world built from the stand-ins in stubs/
// (land where x <= 0, sea where x > 0, the local player at the origin looking along +z), the plug-in
// loaded through the stand-in BepInEx chainloader, frames at 30 a second, and the player's input
// from typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using BepInEx;
using BepInEx.Bootstrap;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// Owns the example scene: the constructor builds it and loads the plug-in, Run turns one typed
    /// line into input or a world change, and the print commands read state back. Nearly every
    /// command ends with FrameRunner.Step, so the plug-in gets a frame to react before the next
    /// line is read.
    /// </summary>
    public sealed class World : IDisposable
    {
        /// <summary>
        /// Every number read from or printed to the console uses it, so the decimal separator is a
        /// point whatever the machine's locale.
        /// </summary>
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
        /// <summary>Prefab name, localized name and stack size of each item.</summary>
        private static readonly (string Prefab, string Name, int Stack)[] Items = {
            ("Raspberry", "Raspberries", 50), ("Carrot", "Carrot", 50), ("RawMeat", "Raw meat", 50), ("DeerMeat", "Deer meat", 50),
            ("Cloudberry", "Cloudberries", 50), ("Barley", "Barley", 50), ("Vineberry", "Vineberry cluster", 50),
            ("Fiddleheadfern", "Fiddlehead", 50), ("Blueberries", "Blueberries", 50), ("Turnip", "Turnip", 50),
            ("SaddleLox", "Lox saddle", 1), ("SaddleAsksvin", "Asksvin saddle", 1), ("SaddleMoose", "Moose saddle", 1), ("Club", "Club", 1) };
        /// <summary>Body size and foods of each species; any other name is a deer-sized animal that eats raspberries.</summary>
        private static readonly Dictionary<string, (Vector3 Size, string[] Foods)> Species = new Dictionary<string, (Vector3, string[])> {
            { "Boar", (new Vector3(.8f, .8f, 1.2f), new[] { "Raspberry", "Carrot" }) },
            { "Wolf", (new Vector3(.8f, 1f, 1.5f), new[] { "RawMeat", "DeerMeat" }) },
            { "Lox", (new Vector3(3f, 3.4f, 5f), new[] { "Cloudberry", "Barley" }) },
            { "Asksvin", (new Vector3(1.4f, 2f, 3f), new[] { "Vineberry", "Fiddleheadfern" }) },
            { "Moose", (new Vector3(1.6f, 2.2f, 2.8f), new[] { "Blueberries", "Turnip" }) } };
        /// <summary>Deck size of each ship, and the height of its top, the deck.</summary>
        private static readonly Dictionary<string, (Vector3 Size, float Top)> Decks = new Dictionary<string, (Vector3, float)> {
            { "Raft", (new Vector3(2.4f, .5f, 3f), .55f) }, { "Karve", (new Vector3(3f, .6f, 7f), .7f) },
            { "VikingShip", (new Vector3(4.5f, .7f, 14f), .8f) }, { "VikingShip_Ashlands", (new Vector3(6f, .8f, 18f), 1f) } };
        /// <summary>
        /// Layers that Ground's raycast can stop on. The character layer of the player and
        /// creatures is left out, so the ray passes through bodies to the land or deck below them.
        /// Vehicle is in, so a creature spawned over a ship lands on its deck.
        /// </summary>
        private static readonly int Solid = LayerMask.GetMask("Default", "terrain", "piece", "static_solid", "vehicle");

        public readonly Player Player;
        public readonly BaseUnityPlugin Plugin;

        /// <summary>
        /// Builds in dependency order: first the words, then ZNetScene and the item prefabs that
        /// NewItem and Spawn look up, then the HUD and menu objects, the land and the player. The
        /// plug-in loads only once all of these exist.
        /// </summary>
        public World()
        {
            FrameRunner.Reset();
            Localization localization = Localization.instance;
            localization.SetLanguage("English");
            foreach (var (key, word) in new[] { ("hud_pet", "Pet"), ("hud_rename", "Rename"), ("hud_tame", "Tame"), ("hud_wild", "Wild"),
                ("hud_tamehungry", "Hungry"), ("hud_tamehappy", "Happy"), ("hud_tamelove", "loves you") }) localization.AddWord(key, word);
            // Keys match the $enemy_ names that Spawn gives, so Lox gives the key enemy_lox with
            // the word Lox. Deer is not in the table but is added as well; other names outside the
            // table get no word.
            foreach (string species in Species.Keys.Concat(new[] { "Deer" })) localization.AddWord("enemy_" + species.ToLowerInvariant(), species);
            // Matches the $item_ name set on each prefab below, so RawMeat gives the key
            // item_rawmeat, shown as Raw meat.
            foreach (var item in Items) localization.AddWord("item_" + item.Prefab.ToLowerInvariant(), item.Name);

            new GameObject("ZNet").AddComponent<ZNet>();
            ZNetScene scene = new GameObject("ZNetScene").AddComponent<ZNetScene>();
            foreach (var item in Items) {
                GameObject prefab = new GameObject(item.Prefab);
                ItemDrop drop = prefab.AddComponent<ItemDrop>();
                drop.m_itemData.m_shared.m_name = "$item_" + item.Prefab.ToLowerInvariant();
                drop.m_itemData.m_shared.m_maxStackSize = item.Stack;
                // Lets ItemName print the prefab name instead of the $item_ key.
                drop.m_itemData.m_dropPrefab = prefab;
                // Inactive like a prefab: it is a template whose item data NewItem clones, not an
                // item lying in the world.
                prefab.SetActive(false);
                scene.m_prefabs.Add(prefab);
            }
            new GameObject("MessageHud").AddComponent<MessageHud>();
            new GameObject("TextInput").AddComponent<TextInput>();
            new GameObject("Minimap").AddComponent<Minimap>();
            new GameObject("AudioMan").AddComponent<AudioMan>().m_guiMixer = new AudioMixerGroup { name = "GUI" };
            // The game's menu, with a save button whose sound prefab the wheel borrows.
            GameObject menu = new GameObject("Menu");
            menu.AddComponent<Menu>();
            GameObject sfx = new GameObject("sfx_gui_button");
            sfx.AddComponent<AudioSource>().volume = .8f;
            ZSFX zsfx = sfx.AddComponent<ZSFX>();
            // A mono clip of 4410 samples at 44100 Hz, which lasts 0.1 s.
            zsfx.m_audioClips = new[] { AudioClip.Create("gui_click", 4410, 1, 44100, false) };
            zsfx.m_minVol = .9f;
            sfx.SetActive(false);
            GameObject save = new GameObject("SaveButton");
            save.transform.SetParent(menu.transform, false);
            save.AddComponent<ButtonSfx>().m_sfxPrefab = sfx;
            new Font("Norse"); new Font("AveriaSerifLibre-Bold");

            GameObject land = new GameObject("Terrain") { layer = LayerMask.NameToLayer("terrain") };
            BoxCollider ground = land.AddComponent<BoxCollider>();
            // The box spans x from -1000 to 0, y from -10 to 0 and z from -1000 to 1000. Its top
            // face is the ground at y = 0, and nothing solid lies at x > 0.
            ground.center = new Vector3(-500f, -5f, 0f); ground.size = new Vector3(1000f, 10f, 2000f);

            GameObject body = new GameObject("Player") { layer = LayerMask.NameToLayer("character") };
            body.AddComponent<ZNetView>();
            body.AddComponent<Rigidbody>();
            BoxCollider box = body.AddComponent<BoxCollider>();
            box.center = new Vector3(0f, .9f, 0f); box.size = new Vector3(.6f, 1.8f, .6f);
            Player = body.AddComponent<Player>();
            Player.m_name = "Player";
            // Must come after the item loop; before it, NewItem finds no Club and returns null.
            Player.m_rightItem = NewItem("Club", 1);
            Player.m_localPlayer = Player;
            Player.m_eye.gameObject.AddComponent<Camera>();

            // Single throws unless the assembly yields exactly one plug-in.
            Plugin = Chainloader.LoadPlugins(Assembly.Load("PerfectPetTransit")).Single();
            Wait(1f);
        }

        /// <summary>Unloads the plug-in: its game object is destroyed at the end of a frame.</summary>
        public void Dispose()
        {
            // The Step lets that end-of-frame destruction happen before Dispose returns.
            if (Plugin) { Object.Destroy(Plugin.gameObject); FrameRunner.Step(); }
        }

        /// <summary>
        /// The first word, in any case, picks the command and the rest are its arguments. For
        /// example, "spawn Lox -5 3 wild" spawns an untamed Lox at x = -5, z = 3. The split drops
        /// repeated spaces.
        /// </summary>
        public void Run(string line)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string[] args = words.Skip(1).ToArray();
            try {
                switch (words[0].ToLowerInvariant()) {
                    // The words wild and pregnant count wherever they appear among the arguments.
                    case "spawn": Spawn(args[0], Number(args[1]), Number(args[2]), !args.Contains("wild"), args.Contains("pregnant")); break;
                    case "ship": AddShip(args[0], Number(args[1]), Number(args[2])); break;
                    // A teleport onto whatever Ground finds at x, z, followed by one frame.
                    case "walk": Player.transform.position = Ground(Number(args[0]), Number(args[1])); FrameRunner.Step(); break;
                    case "aim": Aim(args); break;
                    case "give": Give(args[0], args.Length > 1 ? int.Parse(args[1], Invariant) : 1); break;
                    case "key": Key(args); break;
                    case "mouse": FrameRunner.Step(new FrameInput { MouseX = Number(args[0]), MouseY = Number(args[1]) }); break;
                    case "click": FrameRunner.Step(new FrameInput { ButtonDown = true }); FrameRunner.Step(new FrameInput { ButtonUp = true }); break;
                    // Everything after the first space is passed on, inner spaces included, so
                    // "type Big Tusk" submits Big Tusk. A frame runs either way.
                    case "type": if (!TextInput.instance.OnEnter(line.Substring(line.IndexOf(' ') + 1))) Console.WriteLine("no text input is open"); FrameRunner.Step(); break;
                    case "language": Localization.instance.SetLanguage(line.Substring(line.IndexOf(' ') + 1)); FrameRunner.Step(); break;
                    case "wait": Wait(Number(args[0])); break;
                    case "hover": Hover(); break;
                    case "show": Show(); break;
                    case "screen": ShowScreen(); break;
                    default: Console.WriteLine("unknown command: " + words[0]); break;
                }
            } catch (Exception exception) when (exception is IndexOutOfRangeException || exception is FormatException || exception is ArgumentException) {
                Console.WriteLine("bad command: " + line + " (" + exception.Message + ")");
            }
        }

        /// <summary>
        /// The frame count is the seconds divided by the frame time, rounded. At 30 frames a
        /// second, 0.1 s gives 3 frames, 0.01 s gives 0.3 and so no frame, and a negative time
        /// gives none.
        /// </summary>
        public void Wait(float seconds) { for (int frame = Mathf.RoundToInt(seconds / FrameRunner.FrameTime); frame > 0; frame--) FrameRunner.Step(); }

        /// <summary>
        /// The default number styles allow thousands separators, so "2,5" reads as 25 here rather
        /// than failing.
        /// </summary>
        private static float Number(string text) => float.Parse(text, Invariant);

        /// <summary>The top of whatever is solid at x, z; in the open sea a swimmer's depth.</summary>
        private static Vector3 Ground(float x, float z) =>
            Physics.Raycast(new Vector3(x, 50f, z), Vector3.down, out RaycastHit hit, 100f, Solid, QueryTriggerInteraction.Ignore) ? hit.point : new Vector3(x, -1.2f, z);

        /// <summary>
        /// Returns null for an unknown prefab name. Otherwise it returns a clone of the prefab's
        /// item data with the stack set to count, and count is not checked against m_maxStackSize.
        /// </summary>
        private ItemDrop.ItemData NewItem(string prefab, int count)
        {
            GameObject found = ZNetScene.instance.GetPrefab(prefab);
            if (!found) return null;
            ItemDrop.ItemData item = found.GetComponent<ItemDrop>().m_itemData.Clone();
            item.m_stack = count;
            return item;
        }

        /// <summary>
        /// Assembles a creature instead of instantiating a prefab. It gets a body box sized from
        /// Species and placed on Ground(x, z), AI with the species' foods, taming and breeding
        /// parts, and an animator with four parameters. It gets a saddle slot only when an item
        /// named Saddle plus the species exists (Lox, Asksvin, Moose). Aim strips the "(Clone)"
        /// suffix to match names.
        /// </summary>
        public Character Spawn(string species, float x, float z, bool tamed = true, bool pregnant = false)
        {
            (Vector3 Size, string[] Foods) kind = Species.TryGetValue(species, out var known) ? known : (new Vector3(1f, 1.2f, 1.6f), new[] { "Raspberry" });
            GameObject go = new GameObject(species + "(Clone)") { layer = LayerMask.NameToLayer("character") };
            go.transform.position = Ground(x, z);
            go.AddComponent<ZNetView>();
            go.AddComponent<Rigidbody>();
            BoxCollider box = go.AddComponent<BoxCollider>();
            // Centred at half the height so the box rests on the spawn point: a Lox, 3.4 tall,
            // gets a centre of 1.7 and spans 0 to 3.4 above that point.
            box.center = new Vector3(0f, kind.Size.y * .5f, 0f); box.size = kind.Size;
            Humanoid creature = go.AddComponent<Humanoid>();
            creature.m_name = "$enemy_" + species.ToLowerInvariant();
            MonsterAI ai = go.AddComponent<MonsterAI>();
            foreach (string food in kind.Foods) ai.m_consumeItems.Add(ZNetScene.instance.GetPrefab(food).GetComponent<ItemDrop>());
            Tameable tameable = go.AddComponent<Tameable>();
            Procreation procreation = go.AddComponent<Procreation>();
            go.AddComponent<ZSyncAnimation>();
            Animator animator = go.AddComponent<Animator>();
            foreach (string parameter in new[] { "forward_speed", "sideway_speed", "turn_speed" }) animator.AddParameter(parameter, AnimatorControllerParameterType.Float);
            animator.AddParameter("consume", AnimatorControllerParameterType.Trigger);
            GameObject saddleItem = ZNetScene.instance.GetPrefab("Saddle" + species);
            if (saddleItem) {
                GameObject saddle = new GameObject("Saddle");
                saddle.transform.SetParent(go.transform, false);
                tameable.m_saddle = saddle.AddComponent<Sadle>();
                tameable.m_saddle.m_tambable = tameable;
                tameable.m_saddleItem = saddleItem.GetComponent<ItemDrop>();
            }
            creature.SetTamed(tamed);
            if (pregnant) procreation.MakePregnant();
            FrameRunner.Step();
            return creature;
        }

        /// <summary>
        /// Builds a ship root at y = 0 on the vehicle layer, with a deck box whose top face sits at
        /// the table's height. For example, the Raft's .5-thick deck is centred at .55 - .25 = .3
        /// and spans .05 to .55. The mast sits at deck height, a tenth of the length forward, which
        /// is 0.7 on a Karve.
        /// </summary>
        private void AddShip(string prefab, float x, float z)
        {
            (Vector3 deck, float top) = Decks.TryGetValue(prefab, out var known) ? known : (new Vector3(3f, .6f, 6f), .7f);
            GameObject go = new GameObject(prefab + "(Clone)") { layer = LayerMask.NameToLayer("vehicle") };
            go.transform.position = new Vector3(x, 0f, z);
            go.AddComponent<ZNetView>();
            go.AddComponent<Ship>();
            GameObject hull = new GameObject("deck") { layer = go.layer };
            hull.transform.SetParent(go.transform, false);
            BoxCollider box = hull.AddComponent<BoxCollider>();
            box.center = new Vector3(0f, top - deck.y * .5f, 0f); box.size = deck;
            GameObject mast = new GameObject("mast");
            mast.transform.SetParent(go.transform, false);
            mast.transform.localPosition = new Vector3(0f, top, deck.z * .1f);
            FrameRunner.Step();
        }

        /// <summary>
        /// Two arguments aim half a metre above the ground at x, z. One argument aims at the
        /// collider centre of the nearest creature whose name, without "(Clone)" and ignoring case,
        /// matches it. "aim Lox 3" fails, since two arguments are read as numbers.
        /// </summary>
        private void Aim(string[] args)
        {
            Vector3 target;
            if (args.Length >= 2) target = Ground(Number(args[0]), Number(args[1])) + Vector3.up * .5f;
            else {
                Character creature = Character.GetAllCharacters().Where(c => c != Player && c.name.Replace("(Clone)", "").Equals(args[0], StringComparison.OrdinalIgnoreCase))
                    .OrderBy(c => Vector3.Distance(c.transform.position, Player.transform.position)).FirstOrDefault();
                if (!creature) { Console.WriteLine("no " + args[0] + " here"); return; }
                target = creature.GetComponentInChildren<Collider>().bounds.center;
            }
            Player.SetLookDir(target - Player.m_eye.position);
            FrameRunner.Step();
        }

        private void Give(string prefab, int count)
        {
            ItemDrop.ItemData item = NewItem(prefab, count);
            if (item == null) Console.WriteLine("unknown item: " + prefab);
            else if (!Player.GetInventory().AddItem(item)) Console.WriteLine("inventory full");
            FrameRunner.Step();
        }

        /// <summary>Presses the first key for one frame while the others are held.</summary>
        private void Key(string[] args)
        {
            // Key names ignore case: "key E LeftShift" presses E for one frame with LeftShift
            // held. An unknown name throws ArgumentException, which Run reports.
            KeyCode[] keys = args.Select(name => Enum.Parse<KeyCode>(name, true)).ToArray();
            FrameInput input = new FrameInput();
            input.Pressed.Add(keys[0]);
            foreach (KeyCode key in keys.Skip(1)) input.Held.Add(key);
            FrameRunner.Step(input);
        }

        private void Hover()
        {
            GameObject hovered = Player.GetHoverObject();
            Tameable tameable = hovered ? hovered.GetComponent<Tameable>() : null;
            // Later lines of the hover text are indented by seven spaces, the width of "hover: ",
            // so they line up under the first line.
            Console.WriteLine("hover: " + (tameable ? tameable.GetHoverText().Replace("\n", "\n       ") : hovered ? hovered.name : "nothing"));
        }

        /// <summary>
        /// Items made by NewItem carry their prefab, so this prints names such as RawMeat;
        /// otherwise it prints the raw $item_ name.
        /// </summary>
        private static string ItemName(ItemDrop.ItemData item) => item.m_dropPrefab ? item.m_dropPrefab.name : item.m_shared.m_name;

        private static string Contents(Inventory inventory) => string.Join(", ", inventory.GetAllItems().Select(item => ItemName(item) + " x" + item.m_stack));

        private void Show()
        {
            Console.WriteLine("player at " + Player.transform.position + ", hand: " + (Player.m_rightItem != null ? ItemName(Player.m_rightItem) : "empty")
                + ", inventory: " + (Player.GetInventory().GetAllItems().Count == 0 ? "empty" : Contents(Player.GetInventory()))
                + ", game menu: " + (Menu.IsVisible() ? "open" : "closed") + ", cursor: " + Cursor.lockState + (Cursor.visible ? " visible" : " hidden"));
            foreach (Transform bone in Player.GetComponentsInChildren<Transform>(true).Where(t => t.parent && t.parent.name == "RightHand"))
                Console.WriteLine("  in the right hand: " + bone.name);
            // Assumes that every non-player character has Tameable, MonsterAI and ZNetView, as
            // Spawn gives them.
            foreach (Character creature in Character.GetAllCharacters().Where(c => c != Player)) {
                Tameable tameable = creature.GetComponent<Tameable>();
                GameObject follow = creature.GetComponent<MonsterAI>().GetFollowTarget();
                ZDO zdo = creature.GetComponent<ZNetView>().GetZDO();
                Console.WriteLine(creature.name + " \"" + creature.GetHoverName() + "\" at " + creature.transform.position
                    + (creature.transform.parent ? " on " + creature.transform.parent.name : "")
                    + (creature.IsTamed() ? ", tamed" : ", wild") + (tameable.IsHungry() ? ", hungry" : ", fed")
                    + (tameable.m_saddle ? tameable.HaveSaddle() ? ", saddled" : ", no saddle" : "")
                    + (creature.IsDead() ? ", dead" : "") + ", follows " + (follow ? follow.name : "nobody"));
                // Only ZDO values whose keys start with ppt_ are listed, and numbers are formatted
                // with the invariant culture.
                foreach (var pair in zdo.GetValues().Where(p => p.Key.StartsWith("ppt_")))
                    Console.WriteLine("  " + pair.Key + " = " + (pair.Value is IFormattable value ? value.ToString(null, Invariant) : pair.Value));
            }
            foreach (Ship ship in Object.FindObjectsOfType<Ship>()) Console.WriteLine("ship " + ship.name + " at " + ship.transform.position);
            // The scale is the x scale of the pin's icon image, printed with up to two decimals
            // (1.5 as 1.5, 1 as 1), or - when there is no image.
            foreach (Minimap.PinData pin in Minimap.instance.m_pins) {
                Image image = pin.m_iconElement;
                Console.WriteLine("pin at " + pin.m_pos + ", icon " + Describe(pin.m_icon ? pin.m_icon.texture : null)
                    + ", scale " + (image ? image.rectTransform.localScale.x.ToString("0.##", Invariant) : "-"));
            }
            foreach (LineRenderer rope in Object.FindObjectsOfType<LineRenderer>())
                Console.WriteLine("rope " + rope.name + " from " + rope.GetPosition(0) + " to " + rope.GetPosition(rope.positionCount - 1));
            foreach (ItemDrop drop in Object.FindObjectsOfType<ItemDrop>()) Console.WriteLine("on the ground: " + drop.name + " x" + drop.m_itemData.m_stack + " at " + drop.transform.position);
        }

        /// <summary>A texture by size and the colour of its centre, since placeholders are flat colours.</summary>
        private static string Describe(Texture texture)
        {
            if (!(texture is Texture2D image)) return "none";
            // Reads the centre texel, (16, 16) on a 32x32 texture; the Color is turned back into
            // Color32 bytes for the hex.
            Color32 centre = image.GetPixel(image.width / 2, image.height / 2);
            // Prints two hex digits per channel in R, G, B, A order, so opaque pure red prints
            // #FF0000FF.
            return (image.name != "" ? image.name + " " : "") + image.width + "x" + image.height + " #" + centre.r.ToString("X2") + centre.g.ToString("X2") + centre.b.ToString("X2") + centre.a.ToString("X2");
        }

        private static void ShowScreen()
        {
            // Drawn holds what the last repaint recorded. Each record prints on one line, with
            // label line breaks written as \n and a texture's alpha shown when it is below 1.
            if (GUI.Drawn.Count == 0) Console.WriteLine("screen: nothing drawn");
            foreach (GUI.Record record in GUI.Drawn)
                Console.WriteLine(record.Texture ? "texture " + Describe(record.Texture) + " at " + record.Rect + (record.Color.a < 1f ? " alpha " + record.Color.a.ToString("0.00", Invariant) : "")
                    : "label \"" + record.Text.Replace("\n", "\\n") + "\" at " + record.Rect);
        }
    }
}
