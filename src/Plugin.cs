/*
 * Lets the local player manage tamed Boar, Wolf, Asksvin, Moose and Lox through a radial wheel
 * opened with Shift+E: follow or stay, saddle, rename, hand feeding, and tethering onto nearby
 * ships. Per-pet and per-player state lives in ZDO keys, so every client reads the same ship
 * tether, deck offset, follow owner, feeding start and interaction hold. Update handles wheel
 * input and, every 0.1 s, re-applies tethers and follow targets. LateUpdate keeps holds, feeding
 * poses, idle animation and ropes current. OnGUI draws the wheel. Harmony patches reshape hover
 * text and Interact, block attacks, mouse look and the game menu while the wheel is open, and
 * pause the AI of tethered or held pets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;
using UnityEngine.UI;

namespace PerfectPetTransit
{
    /// <summary>
    /// The single plugin MonoBehaviour. Awake stores it in Instance, and the static Harmony patch
    /// classes below reach its menu, feeding and suppression state through that field.
    /// </summary>
    [BepInPlugin("perfect.pet.transit", "Perfect Pet Transit", "0.9.5")]
    public sealed class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// ZDO key holding the ZDOID of the ship a pet is tethered to. ZDOID.None means the pet is
        /// ashore; boarding sets it, disembarking clears it, and UpdateTethers, SetFollow and the
        /// AI patches all branch on it.
        /// </summary>
        internal const string ShipKey = "ppt_ship";
        /// <summary>
        /// ZDO key holding the pet's seat in the ship's local space. TogglePet writes it at
        /// boarding and AttachToShip restores it on every scan, so the seat survives ship movement.
        /// </summary>
        internal const string OffsetKey = "ppt_offset";
        /// <summary>
        /// ZDO bool key for follow mode. It drives the hover prompt, the wheel's first label, the
        /// toggle direction of SetFollow and the minimap pin logic.
        /// </summary>
        internal const string FollowKey = "ppt_follow";
        /// <summary>
        /// ZDO key holding the ZDOID of the player being followed. UpdateFollowPets only processes
        /// pets whose value equals the local player's ZDOID, so each client pins and steers only
        /// its own followers.
        /// </summary>
        internal const string FollowOwnerKey = "ppt_follow_owner";
        /// <summary>
        /// Assigned first thing in Awake. The patch classes treat null as "plugin not running" and
        /// fall through to vanilla behaviour.
        /// </summary>
        internal static Plugin Instance;
        /// <summary>
        /// Created in Awake and removed with UnpatchSelf in OnDestroy, so every patch in this class
        /// is active only while the plugin object lives.
        /// </summary>
        private Harmony harmony;
        /// <summary>
        /// Next Time.time at which Update may run UpdateTethers and UpdateFollowPets; each run
        /// pushes it 0.1 s ahead.
        /// </summary>
        private float scanAt;
        /// <summary>
        /// One leash LineRenderer per tethered pet, keyed by the pet's ZDOID. DrawRope creates
        /// entries, and UpdateTethers destroys those whose pet is no longer tethered.
        /// </summary>
        private readonly Dictionary<ZDOID, LineRenderer> ropes = new Dictionary<ZDOID, LineRenderer>();
        /// <summary>
        /// Proxy follow targets for large species, keyed by pet ZDOID. ApplyFollow creates and
        /// moves them; UpdateFollowPets and OnDestroy destroy them.
        /// </summary>
        private readonly Dictionary<ZDOID, GameObject> followDestinations = new Dictionary<ZDOID, GameObject>();
        /// <summary>
        /// Outer keys are game language names compared case-insensitively; inner keys are the
        /// Russian source strings passed to Tr, compared with the default ordinal comparer.
        /// InitializeFeedingTranslations later adds the feeding strings to every inner table, so
        /// each language named there must also exist here.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> Translations = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase) {
            { "English", new Dictionary<string, string> {
                { "Следуй за мной", "Follow me" }, { "Надеть седло", "Equip saddle" }, { "Закрыть", "Close" },
                { "Переименовать", "Rename" }, { "Посадить на корабль", "Board ship" }, { "Стой на месте", "Stay here" },
                { "Спустить с корабля", "Disembark" }, { "Снять седло", "Remove saddle" }, { "Голоден", "Hungry" },
                { "Сыт", "Fed" }, { "Приручен", "Tamed" }, { "Беременность", "Pregnant" }, { "Приласкать", "Pet" },
                { "Стоять", "Stay" }, { "Следовать", "Follow" }, { "Меню взаимодействия", "Interaction menu" },
                { "Не найден компонент седла", "Saddle component not found" }, { "Невозможно снять седло: API игры изменился", "Cannot remove saddle: game API changed" },
                { "В инвентаре нет подходящего седла", "No suitable saddle in inventory" }, { "Невозможно надеть седло: API игры изменился", "Cannot equip saddle: game API changed" },
                { "Не удалось надеть седло", "Failed to equip saddle" }, { "Ошибка седла — см. BepInEx LogOutput.log", "Saddle error — see BepInEx LogOutput.log" },
                { "Не удалось открыть стандартное переименование — см. лог", "Could not open vanilla rename — see log" },
                { "Питомец не найден. Подойдите ближе и наведитесь на животное", "Pet not found. Move closer and aim at the animal" },
                { "Животное не приручено", "Animal is not tamed" }, { "Нет безопасного берега для высадки", "No safe shore for disembarking" },
                { "Питомец высажен на берег", "Pet disembarked ashore" }, { "Рядом нет подходящего корабля", "No suitable ship nearby" },
                { "Это животное нельзя перевозить на данном корабле", "This animal cannot travel on this ship" }, { "На корабле недостаточно места", "Not enough room on the ship" },
                { "Не удалось найти место на палубе", "Could not find room on deck" }, { "Питомец привязан к мачте", "Pet secured to the mast" },
                { "Наведитесь на приручённого питомца", "Aim at a tamed pet" }, { "Сначала высадите питомца с корабля", "Disembark the pet first" },
                { "Питомец следует за вами", "Pet is following you" }, { "Питомец остаётся на месте", "Pet is staying here" }
            } },
            { "German", new Dictionary<string, string> {
                { "Следуй за мной", "Folge mir" }, { "Надеть седло", "Sattel anlegen" }, { "Закрыть", "Schließen" }, { "Переименовать", "Umbenennen" }, { "Посадить на корабль", "Auf Schiff bringen" }, { "Стой на месте", "Hier bleiben" }, { "Спустить с корабля", "Von Bord bringen" }, { "Снять седло", "Sattel abnehmen" }, { "Голоден", "Hungrig" }, { "Сыт", "Satt" }, { "Приручен", "Gezähmt" }, { "Беременность", "Trächtig" }, { "Приласкать", "Streicheln" }, { "Стоять", "Bleiben" }, { "Следовать", "Folgen" }, { "Меню взаимодействия", "Interaktionsmenü" },
                { "Не найден компонент седла", "Saddle component not found" }, { "Невозможно снять седло: API игры изменился", "Cannot remove saddle: game API changed" }, { "В инвентаре нет подходящего седла", "No suitable saddle in inventory" }, { "Невозможно надеть седло: API игры изменился", "Cannot equip saddle: game API changed" }, { "Не удалось надеть седло", "Failed to equip saddle" }, { "Ошибка седла — см. BepInEx LogOutput.log", "Saddle error — see BepInEx LogOutput.log" }, { "Не удалось открыть стандартное переименование — см. лог", "Could not open vanilla rename — see log" }, { "Питомец не найден. Подойдите ближе и наведитесь на животное", "Pet not found. Move closer and aim at the animal" }, { "Животное не приручено", "Animal is not tamed" }, { "Нет безопасного берега для высадки", "No safe shore for disembarking" }, { "Питомец высажен на берег", "Pet disembarked ashore" }, { "Рядом нет подходящего корабля", "No suitable ship nearby" }, { "Это животное нельзя перевозить на данном корабле", "This animal cannot travel on this ship" }, { "На корабле недостаточно места", "Not enough room on the ship" }, { "Не удалось найти место на палубе", "Could not find room on deck" }, { "Питомец привязан к мачте", "Pet secured to the mast" }, { "Наведитесь на приручённого питомца", "Aim at a tamed pet" }, { "Сначала высадите питомца с корабля", "Disembark the pet first" }, { "Питомец следует за вами", "Pet is following you" }, { "Питомец остаётся на месте", "Pet is staying here" }
            } },
            { "French", new Dictionary<string, string> {
                { "Следуй за мной", "Suis-moi" }, { "Надеть седло", "Mettre la selle" }, { "Закрыть", "Fermer" }, { "Переименовать", "Renommer" }, { "Посадить на корабль", "Embarquer" }, { "Стой на месте", "Reste ici" }, { "Спустить с корабля", "Débarquer" }, { "Снять седло", "Retirer la selle" }, { "Голоден", "Affamé" }, { "Сыт", "Rassasié" }, { "Приручен", "Apprivoisé" }, { "Беременность", "Gestation" }, { "Приласкать", "Caresser" }, { "Стоять", "Rester" }, { "Следовать", "Suivre" }, { "Меню взаимодействия", "Menu d’interaction" },
                { "Не найден компонент седла", "Saddle component not found" }, { "Невозможно снять седло: API игры изменился", "Cannot remove saddle: game API changed" }, { "В инвентаре нет подходящего седла", "No suitable saddle in inventory" }, { "Невозможно надеть седло: API игры изменился", "Cannot equip saddle: game API changed" }, { "Не удалось надеть седло", "Failed to equip saddle" }, { "Ошибка седла — см. BepInEx LogOutput.log", "Saddle error — see BepInEx LogOutput.log" }, { "Не удалось открыть стандартное переименование — см. лог", "Could not open vanilla rename — see log" }, { "Питомец не найден. Подойдите ближе и наведитесь на животное", "Pet not found. Move closer and aim at the animal" }, { "Животное не приручено", "Animal is not tamed" }, { "Нет безопасного берега для высадки", "No safe shore for disembarking" }, { "Питомец высажен на берег", "Pet disembarked ashore" }, { "Рядом нет подходящего корабля", "No suitable ship nearby" }, { "Это животное нельзя перевозить на данном корабле", "This animal cannot travel on this ship" }, { "На корабле недостаточно места", "Not enough room on the ship" }, { "Не удалось найти место на палубе", "Could not find room on deck" }, { "Питомец привязан к мачте", "Pet secured to the mast" }, { "Наведитесь на приручённого питомца", "Aim at a tamed pet" }, { "Сначала высадите питомца с корабля", "Disembark the pet first" }, { "Питомец следует за вами", "Pet is following you" }, { "Питомец остаётся на месте", "Pet is staying here" }
            } },
            { "Spanish", new Dictionary<string, string> {
                { "Следуй за мной", "Sígueme" }, { "Надеть седло", "Poner silla" }, { "Закрыть", "Cerrar" }, { "Переименовать", "Renombrar" }, { "Посадить на корабль", "Embarcar" }, { "Стой на месте", "Quédate aquí" }, { "Спустить с корабля", "Desembarcar" }, { "Снять седло", "Quitar silla" }, { "Голоден", "Hambriento" }, { "Сыт", "Saciado" }, { "Приручен", "Domesticado" }, { "Беременность", "Embarazo" }, { "Приласкать", "Acariciar" }, { "Стоять", "Quedarse" }, { "Следовать", "Seguir" }, { "Меню взаимодействия", "Menú de interacción" },
                { "Не найден компонент седла", "Saddle component not found" }, { "Невозможно снять седло: API игры изменился", "Cannot remove saddle: game API changed" }, { "В инвентаре нет подходящего седла", "No suitable saddle in inventory" }, { "Невозможно надеть седло: API игры изменился", "Cannot equip saddle: game API changed" }, { "Не удалось надеть седло", "Failed to equip saddle" }, { "Ошибка седла — см. BepInEx LogOutput.log", "Saddle error — see BepInEx LogOutput.log" }, { "Не удалось открыть стандартное переименование — см. лог", "Could not open vanilla rename — see log" }, { "Питомец не найден. Подойдите ближе и наведитесь на животное", "Pet not found. Move closer and aim at the animal" }, { "Животное не приручено", "Animal is not tamed" }, { "Нет безопасного берега для высадки", "No safe shore for disembarking" }, { "Питомец высажен на берег", "Pet disembarked ashore" }, { "Рядом нет подходящего корабля", "No suitable ship nearby" }, { "Это животное нельзя перевозить на данном корабле", "This animal cannot travel on this ship" }, { "На корабле недостаточно места", "Not enough room on the ship" }, { "Не удалось найти место на палубе", "Could not find room on deck" }, { "Питомец привязан к мачте", "Pet secured to the mast" }, { "Наведитесь на приручённого питомца", "Aim at a tamed pet" }, { "Сначала высадите питомца с корабля", "Disembark the pet first" }, { "Питомец следует за вами", "Pet is following you" }, { "Питомец остаётся на месте", "Pet is staying here" }
            } },
            { "Italian", new Dictionary<string, string> {
                { "Следуй за мной", "Seguimi" }, { "Надеть седло", "Metti la sella" }, { "Закрыть", "Chiudi" }, { "Переименовать", "Rinomina" }, { "Посадить на корабль", "Imbarca" }, { "Стой на месте", "Resta qui" }, { "Спустить с корабля", "Sbarca" }, { "Снять седло", "Togli la sella" }, { "Голоден", "Affamato" }, { "Сыт", "Sazio" }, { "Приручен", "Addomesticato" }, { "Беременность", "Gravidanza" }, { "Приласкать", "Accarezza" }, { "Стоять", "Resta" }, { "Следовать", "Segui" }, { "Меню взаимодействия", "Menu interazione" },
                { "Не найден компонент седла", "Saddle component not found" }, { "Невозможно снять седло: API игры изменился", "Cannot remove saddle: game API changed" }, { "В инвентаре нет подходящего седла", "No suitable saddle in inventory" }, { "Невозможно надеть седло: API игры изменился", "Cannot equip saddle: game API changed" }, { "Не удалось надеть седло", "Failed to equip saddle" }, { "Ошибка седла — см. BepInEx LogOutput.log", "Saddle error — see BepInEx LogOutput.log" }, { "Не удалось открыть стандартное переименование — см. лог", "Could not open vanilla rename — see log" }, { "Питомец не найден. Подойдите ближе и наведитесь на животное", "Pet not found. Move closer and aim at the animal" }, { "Животное не приручено", "Animal is not tamed" }, { "Нет безопасного берега для высадки", "No safe shore for disembarking" }, { "Питомец высажен на берег", "Pet disembarked ashore" }, { "Рядом нет подходящего корабля", "No suitable ship nearby" }, { "Это животное нельзя перевозить на данном корабле", "This animal cannot travel on this ship" }, { "На корабле недостаточно места", "Not enough room on the ship" }, { "Не удалось найти место на палубе", "Could not find room on deck" }, { "Питомец привязан к мачте", "Pet secured to the mast" }, { "Наведитесь на приручённого питомца", "Aim at a tamed pet" }, { "Сначала высадите питомца с корабля", "Disembark the pet first" }, { "Питомец следует за вами", "Pet is following you" }, { "Питомец остаётся на месте", "Pet is staying here" }
            } },
            { "Portuguese", new Dictionary<string, string> {
                { "Следуй за мной", "Segue-me" }, { "Надеть седло", "Equipar sela" }, { "Закрыть", "Fechar" }, { "Переименовать", "Renomear" }, { "Посадить на корабль", "Embarcar" }, { "Стой на месте", "Fica aqui" }, { "Спустить с корабля", "Desembarcar" }, { "Снять седло", "Remover sela" }, { "Голоден", "Com fome" }, { "Сыт", "Saciado" }, { "Приручен", "Domesticado" }, { "Беременность", "Gravidez" }, { "Приласкать", "Acariciar" }, { "Стоять", "Ficar" }, { "Следовать", "Seguir" }, { "Меню взаимодействия", "Menu de interação" },
                { "Не найден компонент седла", "Saddle component not found" }, { "Невозможно снять седло: API игры изменился", "Cannot remove saddle: game API changed" }, { "В инвентаре нет подходящего седла", "No suitable saddle in inventory" }, { "Невозможно надеть седло: API игры изменился", "Cannot equip saddle: game API changed" }, { "Не удалось надеть седло", "Failed to equip saddle" }, { "Ошибка седла — см. BepInEx LogOutput.log", "Saddle error — see BepInEx LogOutput.log" }, { "Не удалось открыть стандартное переименование — см. лог", "Could not open vanilla rename — see log" }, { "Питомец не найден. Подойдите ближе и наведитесь на животное", "Pet not found. Move closer and aim at the animal" }, { "Животное не приручено", "Animal is not tamed" }, { "Нет безопасного берега для высадки", "No safe shore for disembarking" }, { "Питомец высажен на берег", "Pet disembarked ashore" }, { "Рядом нет подходящего корабля", "No suitable ship nearby" }, { "Это животное нельзя перевозить на данном корабле", "This animal cannot travel on this ship" }, { "На корабле недостаточно места", "Not enough room on the ship" }, { "Не удалось найти место на палубе", "Could not find room on deck" }, { "Питомец привязан к мачте", "Pet secured to the mast" }, { "Наведитесь на приручённого питомца", "Aim at a tamed pet" }, { "Сначала высадите питомца с корабля", "Disembark the pet first" }, { "Питомец следует за вами", "Pet is following you" }, { "Питомец остаётся на месте", "Pet is staying here" }
            } },
            { "Brazilian", new Dictionary<string, string> {
                { "Следуй за мной", "Siga-me" }, { "Надеть седло", "Equipar sela" }, { "Закрыть", "Fechar" }, { "Переименовать", "Renomear" }, { "Посадить на корабль", "Embarcar" }, { "Стой на месте", "Fique aqui" }, { "Спустить с корабля", "Desembarcar" }, { "Снять седло", "Remover sela" }, { "Голоден", "Faminto" }, { "Сыт", "Satisfeito" }, { "Приручен", "Domesticado" }, { "Беременность", "Gravidez" }, { "Приласкать", "Acariciar" }, { "Стоять", "Ficar" }, { "Следовать", "Seguir" }, { "Меню взаимодействия", "Menu de interação" },
                { "Не найден компонент седла", "Saddle component not found" }, { "Невозможно снять седло: API игры изменился", "Cannot remove saddle: game API changed" }, { "В инвентаре нет подходящего седла", "No suitable saddle in inventory" }, { "Невозможно надеть седло: API игры изменился", "Cannot equip saddle: game API changed" }, { "Не удалось надеть седло", "Failed to equip saddle" }, { "Ошибка седла — см. BepInEx LogOutput.log", "Saddle error — see BepInEx LogOutput.log" }, { "Не удалось открыть стандартное переименование — см. лог", "Could not open vanilla rename — see log" }, { "Питомец не найден. Подойдите ближе и наведитесь на животное", "Pet not found. Move closer and aim at the animal" }, { "Животное не приручено", "Animal is not tamed" }, { "Нет безопасного берега для высадки", "No safe shore for disembarking" }, { "Питомец высажен на берег", "Pet disembarked ashore" }, { "Рядом нет подходящего корабля", "No suitable ship nearby" }, { "Это животное нельзя перевозить на данном корабле", "This animal cannot travel on this ship" }, { "На корабле недостаточно места", "Not enough room on the ship" }, { "Не удалось найти место на палубе", "Could not find room on deck" }, { "Питомец привязан к мачте", "Pet secured to the mast" }, { "Наведитесь на приручённого питомца", "Aim at a tamed pet" }, { "Сначала высадите питомца с корабля", "Disembark the pet first" }, { "Питомец следует за вами", "Pet is following you" }, { "Питомец остаётся на месте", "Pet is staying here" }
            } },
            { "Polish", new Dictionary<string, string> {
                { "Следуй за мной", "Chodź za mną" }, { "Надеть седло", "Załóż siodło" }, { "Закрыть", "Zamknij" }, { "Переименовать", "Zmień nazwę" }, { "Посадить на корабль", "Wejdź na statek" }, { "Стой на месте", "Zostań tutaj" }, { "Спустить с корабля", "Zejdź ze statku" }, { "Снять седло", "Zdejmij siodło" }, { "Голоден", "Głodny" }, { "Сыт", "Najedzony" }, { "Приручен", "Oswojony" }, { "Беременность", "Ciąża" }, { "Приласкать", "Pogłaszcz" }, { "Стоять", "Zostań" }, { "Следовать", "Podążaj" }, { "Меню взаимодействия", "Menu interakcji" },
                { "Не найден компонент седла", "Saddle component not found" }, { "Невозможно снять седло: API игры изменился", "Cannot remove saddle: game API changed" }, { "В инвентаре нет подходящего седла", "No suitable saddle in inventory" }, { "Невозможно надеть седло: API игры изменился", "Cannot equip saddle: game API changed" }, { "Не удалось надеть седло", "Failed to equip saddle" }, { "Ошибка седла — см. BepInEx LogOutput.log", "Saddle error — see BepInEx LogOutput.log" }, { "Не удалось открыть стандартное переименование — см. лог", "Could not open vanilla rename — see log" }, { "Питомец не найден. Подойдите ближе и наведитесь на животное", "Pet not found. Move closer and aim at the animal" }, { "Животное не приручено", "Animal is not tamed" }, { "Нет безопасного берега для высадки", "No safe shore for disembarking" }, { "Питомец высажен на берег", "Pet disembarked ashore" }, { "Рядом нет подходящего корабля", "No suitable ship nearby" }, { "Это животное нельзя перевозить на данном корабле", "This animal cannot travel on this ship" }, { "На корабле недостаточно места", "Not enough room on the ship" }, { "Не удалось найти место на палубе", "Could not find room on deck" }, { "Питомец привязан к мачте", "Pet secured to the mast" }, { "Наведитесь на приручённого питомца", "Aim at a tamed pet" }, { "Сначала высадите питомца с корабля", "Disembark the pet first" }, { "Питомец следует за вами", "Pet is following you" }, { "Питомец остаётся на месте", "Pet is staying here" }
            } },
            { "Ukrainian", new Dictionary<string, string> {
                { "Следуй за мной", "Іди за мною" }, { "Надеть седло", "Одягнути сідло" }, { "Закрыть", "Закрити" }, { "Переименовать", "Перейменувати" }, { "Посадить на корабль", "Посадити на корабель" }, { "Стой на месте", "Залишайся тут" }, { "Спустить с корабля", "Висадити з корабля" }, { "Снять седло", "Зняти сідло" }, { "Голоден", "Голодний" }, { "Сыт", "Ситий" }, { "Приручен", "Приручений" }, { "Беременность", "Вагітність" }, { "Приласкать", "Погладити" }, { "Стоять", "Стояти" }, { "Следовать", "Слідувати" }, { "Меню взаимодействия", "Меню взаємодії" },
                { "Не найден компонент седла", "Saddle component not found" }, { "Невозможно снять седло: API игры изменился", "Cannot remove saddle: game API changed" }, { "В инвентаре нет подходящего седла", "No suitable saddle in inventory" }, { "Невозможно надеть седло: API игры изменился", "Cannot equip saddle: game API changed" }, { "Не удалось надеть седло", "Failed to equip saddle" }, { "Ошибка седла — см. BepInEx LogOutput.log", "Saddle error — see BepInEx LogOutput.log" }, { "Не удалось открыть стандартное переименование — см. лог", "Could not open vanilla rename — see log" }, { "Питомец не найден. Подойдите ближе и наведитесь на животное", "Pet not found. Move closer and aim at the animal" }, { "Животное не приручено", "Animal is not tamed" }, { "Нет безопасного берега для высадки", "No safe shore for disembarking" }, { "Питомец высажен на берег", "Pet disembarked ashore" }, { "Рядом нет подходящего корабля", "No suitable ship nearby" }, { "Это животное нельзя перевозить на данном корабле", "This animal cannot travel on this ship" }, { "На корабле недостаточно места", "Not enough room on the ship" }, { "Не удалось найти место на палубе", "Could not find room on deck" }, { "Питомец привязан к мачте", "Pet secured to the mast" }, { "Наведитесь на приручённого питомца", "Aim at a tamed pet" }, { "Сначала высадите питомца с корабля", "Disembark the pet first" }, { "Питомец следует за вами", "Pet is following you" }, { "Питомец остаётся на месте", "Pet is staying here" }
            } },
            { "Swedish", new Dictionary<string, string> {
                { "Следуй за мной", "Följ mig" }, { "Надеть седло", "Sätt på sadel" }, { "Закрыть", "Stäng" }, { "Переименовать", "Byt namn" }, { "Посадить на корабль", "Gå ombord" }, { "Стой на месте", "Stanna här" }, { "Спустить с корабля", "Gå i land" }, { "Снять седло", "Ta av sadel" }, { "Голоден", "Hungrig" }, { "Сыт", "Mätt" }, { "Приручен", "Tam" }, { "Беременность", "Dräktig" }, { "Приласкать", "Klappa" }, { "Стоять", "Stanna" }, { "Следовать", "Följ" }, { "Меню взаимодействия", "Interaktionsmeny" },
                { "Не найден компонент седла", "Saddle component not found" }, { "Невозможно снять седло: API игры изменился", "Cannot remove saddle: game API changed" }, { "В инвентаре нет подходящего седла", "No suitable saddle in inventory" }, { "Невозможно надеть седло: API игры изменился", "Cannot equip saddle: game API changed" }, { "Не удалось надеть седло", "Failed to equip saddle" }, { "Ошибка седла — см. BepInEx LogOutput.log", "Saddle error — see BepInEx LogOutput.log" }, { "Не удалось открыть стандартное переименование — см. лог", "Could not open vanilla rename — see log" }, { "Питомец не найден. Подойдите ближе и наведитесь на животное", "Pet not found. Move closer and aim at the animal" }, { "Животное не приручено", "Animal is not tamed" }, { "Нет безопасного берега для высадки", "No safe shore for disembarking" }, { "Питомец высажен на берег", "Pet disembarked ashore" }, { "Рядом нет подходящего корабля", "No suitable ship nearby" }, { "Это животное нельзя перевозить на данном корабле", "This animal cannot travel on this ship" }, { "На корабле недостаточно места", "Not enough room on the ship" }, { "Не удалось найти место на палубе", "Could not find room on deck" }, { "Питомец привязан к мачте", "Pet secured to the mast" }, { "Наведитесь на приручённого питомца", "Aim at a tamed pet" }, { "Сначала высадите питомца с корабля", "Disembark the pet first" }, { "Питомец следует за вами", "Pet is following you" }, { "Питомец остаётся на месте", "Pet is staying here" }
            } },
            { "Dutch", new Dictionary<string, string> {
                { "Следуй за мной", "Volg mij" }, { "Надеть седло", "Zadel omdoen" }, { "Закрыть", "Sluiten" }, { "Переименовать", "Hernoemen" }, { "Посадить на корабль", "Aan boord" }, { "Стой на месте", "Blijf hier" }, { "Спустить с корабля", "Van boord" }, { "Снять седло", "Zadel afdoen" }, { "Голоден", "Hongerig" }, { "Сыт", "Verzadigd" }, { "Приручен", "Getemd" }, { "Беременность", "Drachtig" }, { "Приласкать", "Aaien" }, { "Стоять", "Blijven" }, { "Следовать", "Volgen" }, { "Меню взаимодействия", "Interactiemenu" },
                { "Не найден компонент седла", "Saddle component not found" }, { "Невозможно снять седло: API игры изменился", "Cannot remove saddle: game API changed" }, { "В инвентаре нет подходящего седла", "No suitable saddle in inventory" }, { "Невозможно надеть седло: API игры изменился", "Cannot equip saddle: game API changed" }, { "Не удалось надеть седло", "Failed to equip saddle" }, { "Ошибка седла — см. BepInEx LogOutput.log", "Saddle error — see BepInEx LogOutput.log" }, { "Не удалось открыть стандартное переименование — см. лог", "Could not open vanilla rename — see log" }, { "Питомец не найден. Подойдите ближе и наведитесь на животное", "Pet not found. Move closer and aim at the animal" }, { "Животное не приручено", "Animal is not tamed" }, { "Нет безопасного берега для высадки", "No safe shore for disembarking" }, { "Питомец высажен на берег", "Pet disembarked ashore" }, { "Рядом нет подходящего корабля", "No suitable ship nearby" }, { "Это животное нельзя перевозить на данном корабле", "This animal cannot travel on this ship" }, { "На корабле недостаточно места", "Not enough room on the ship" }, { "Не удалось найти место на палубе", "Could not find room on deck" }, { "Питомец привязан к мачте", "Pet secured to the mast" }, { "Наведитесь на приручённого питомца", "Aim at a tamed pet" }, { "Сначала высадите питомца с корабля", "Disembark the pet first" }, { "Питомец следует за вами", "Pet is following you" }, { "Питомец остаётся на месте", "Pet is staying here" }
            } },
            { "Japanese", new Dictionary<string, string> {
                { "Следуй за мной", "ついてきて" }, { "Надеть седло", "鞍を装備" }, { "Закрыть", "閉じる" }, { "Переименовать", "名前を変更" }, { "Посадить на корабль", "船に乗せる" }, { "Стой на месте", "ここで待て" }, { "Спустить с корабля", "船から降ろす" }, { "Снять седло", "鞍を外す" }, { "Голоден", "空腹" }, { "Сыт", "満腹" }, { "Приручен", "手なずけ済み" }, { "Беременность", "妊娠中" }, { "Приласкать", "なでる" }, { "Стоять", "待機" }, { "Следовать", "追従" }, { "Меню взаимодействия", "操作メニュー" },
                { "Не найден компонент седла", "Saddle component not found" }, { "Невозможно снять седло: API игры изменился", "Cannot remove saddle: game API changed" }, { "В инвентаре нет подходящего седла", "No suitable saddle in inventory" }, { "Невозможно надеть седло: API игры изменился", "Cannot equip saddle: game API changed" }, { "Не удалось надеть седло", "Failed to equip saddle" }, { "Ошибка седла — см. BepInEx LogOutput.log", "Saddle error — see BepInEx LogOutput.log" }, { "Не удалось открыть стандартное переименование — см. лог", "Could not open vanilla rename — see log" }, { "Питомец не найден. Подойдите ближе и наведитесь на животное", "Pet not found. Move closer and aim at the animal" }, { "Животное не приручено", "Animal is not tamed" }, { "Нет безопасного берега для высадки", "No safe shore for disembarking" }, { "Питомец высажен на берег", "Pet disembarked ashore" }, { "Рядом нет подходящего корабля", "No suitable ship nearby" }, { "Это животное нельзя перевозить на данном корабле", "This animal cannot travel on this ship" }, { "На корабле недостаточно места", "Not enough room on the ship" }, { "Не удалось найти место на палубе", "Could not find room on deck" }, { "Питомец привязан к мачте", "Pet secured to the mast" }, { "Наведитесь на приручённого питомца", "Aim at a tamed pet" }, { "Сначала высадите питомца с корабля", "Disembark the pet first" }, { "Питомец следует за вами", "Pet is following you" }, { "Питомец остаётся на месте", "Pet is staying here" }
            } },
            { "Korean", new Dictionary<string, string> {
                { "Следуй за мной", "따라와" }, { "Надеть седло", "안장 장착" }, { "Закрыть", "닫기" }, { "Переименовать", "이름 변경" }, { "Посадить на корабль", "배에 태우기" }, { "Стой на месте", "여기 있어" }, { "Спустить с корабля", "배에서 내리기" }, { "Снять седло", "안장 제거" }, { "Голоден", "배고픔" }, { "Сыт", "배부름" }, { "Приручен", "길들여짐" }, { "Беременность", "임신" }, { "Приласкать", "쓰다듬기" }, { "Стоять", "대기" }, { "Следовать", "따르기" }, { "Меню взаимодействия", "상호작용 메뉴" },
                { "Не найден компонент седла", "Saddle component not found" }, { "Невозможно снять седло: API игры изменился", "Cannot remove saddle: game API changed" }, { "В инвентаре нет подходящего седла", "No suitable saddle in inventory" }, { "Невозможно надеть седло: API игры изменился", "Cannot equip saddle: game API changed" }, { "Не удалось надеть седло", "Failed to equip saddle" }, { "Ошибка седла — см. BepInEx LogOutput.log", "Saddle error — see BepInEx LogOutput.log" }, { "Не удалось открыть стандартное переименование — см. лог", "Could not open vanilla rename — see log" }, { "Питомец не найден. Подойдите ближе и наведитесь на животное", "Pet not found. Move closer and aim at the animal" }, { "Животное не приручено", "Animal is not tamed" }, { "Нет безопасного берега для высадки", "No safe shore for disembarking" }, { "Питомец высажен на берег", "Pet disembarked ashore" }, { "Рядом нет подходящего корабля", "No suitable ship nearby" }, { "Это животное нельзя перевозить на данном корабле", "This animal cannot travel on this ship" }, { "На корабле недостаточно места", "Not enough room on the ship" }, { "Не удалось найти место на палубе", "Could not find room on deck" }, { "Питомец привязан к мачте", "Pet secured to the mast" }, { "Наведитесь на приручённого питомца", "Aim at a tamed pet" }, { "Сначала высадите питомца с корабля", "Disembark the pet first" }, { "Питомец следует за вами", "Pet is following you" }, { "Питомец остаётся на месте", "Pet is staying here" }
            } },
            { "Chinese", new Dictionary<string, string> {
                { "Следуй за мной", "跟随我" }, { "Надеть седло", "装备鞍具" }, { "Закрыть", "关闭" }, { "Переименовать", "重命名" }, { "Посадить на корабль", "登船" }, { "Стой на месте", "原地待命" }, { "Спустить с корабля", "下船" }, { "Снять седло", "卸下鞍具" }, { "Голоден", "饥饿" }, { "Сыт", "饱食" }, { "Приручен", "已驯服" }, { "Беременность", "怀孕" }, { "Приласкать", "抚摸" }, { "Стоять", "待命" }, { "Следовать", "跟随" }, { "Меню взаимодействия", "交互菜单" },
                { "Не найден компонент седла", "Saddle component not found" }, { "Невозможно снять седло: API игры изменился", "Cannot remove saddle: game API changed" }, { "В инвентаре нет подходящего седла", "No suitable saddle in inventory" }, { "Невозможно надеть седло: API игры изменился", "Cannot equip saddle: game API changed" }, { "Не удалось надеть седло", "Failed to equip saddle" }, { "Ошибка седла — см. BepInEx LogOutput.log", "Saddle error — see BepInEx LogOutput.log" }, { "Не удалось открыть стандартное переименование — см. лог", "Could not open vanilla rename — see log" }, { "Питомец не найден. Подойдите ближе и наведитесь на животное", "Pet not found. Move closer and aim at the animal" }, { "Животное не приручено", "Animal is not tamed" }, { "Нет безопасного берега для высадки", "No safe shore for disembarking" }, { "Питомец высажен на берег", "Pet disembarked ashore" }, { "Рядом нет подходящего корабля", "No suitable ship nearby" }, { "Это животное нельзя перевозить на данном корабле", "This animal cannot travel on this ship" }, { "На корабле недостаточно места", "Not enough room on the ship" }, { "Не удалось найти место на палубе", "Could not find room on deck" }, { "Питомец привязан к мачте", "Pet secured to the mast" }, { "Наведитесь на приручённого питомца", "Aim at a tamed pet" }, { "Сначала высадите питомца с корабля", "Disembark the pet first" }, { "Питомец следует за вами", "Pet is following you" }, { "Питомец остаётся на месте", "Pet is staying here" }
            } },
            { "Turkish", new Dictionary<string, string> {
                { "Следуй за мной", "Beni takip et" }, { "Надеть седло", "Eyer tak" }, { "Закрыть", "Kapat" }, { "Переименовать", "Yeniden adlandır" }, { "Посадить на корабль", "Gemiye bindir" }, { "Стой на месте", "Burada kal" }, { "Спустить с корабля", "Gemiden indir" }, { "Снять седло", "Eyeri çıkar" }, { "Голоден", "Aç" }, { "Сыт", "Tok" }, { "Приручен", "Evcilleştirilmiş" }, { "Беременность", "Hamile" }, { "Приласкать", "Sev" }, { "Стоять", "Bekle" }, { "Следовать", "Takip et" }, { "Меню взаимодействия", "Etkileşim menüsü" },
                { "Не найден компонент седла", "Saddle component not found" }, { "Невозможно снять седло: API игры изменился", "Cannot remove saddle: game API changed" }, { "В инвентаре нет подходящего седла", "No suitable saddle in inventory" }, { "Невозможно надеть седло: API игры изменился", "Cannot equip saddle: game API changed" }, { "Не удалось надеть седло", "Failed to equip saddle" }, { "Ошибка седла — см. BepInEx LogOutput.log", "Saddle error — see BepInEx LogOutput.log" }, { "Не удалось открыть стандартное переименование — см. лог", "Could not open vanilla rename — see log" }, { "Питомец не найден. Подойдите ближе и наведитесь на животное", "Pet not found. Move closer and aim at the animal" }, { "Животное не приручено", "Animal is not tamed" }, { "Нет безопасного берега для высадки", "No safe shore for disembarking" }, { "Питомец высажен на берег", "Pet disembarked ashore" }, { "Рядом нет подходящего корабля", "No suitable ship nearby" }, { "Это животное нельзя перевозить на данном корабле", "This animal cannot travel on this ship" }, { "На корабле недостаточно места", "Not enough room on the ship" }, { "Не удалось найти место на палубе", "Could not find room on deck" }, { "Питомец привязан к мачте", "Pet secured to the mast" }, { "Наведитесь на приручённого питомца", "Aim at a tamed pet" }, { "Сначала высадите питомца с корабля", "Disembark the pet first" }, { "Питомец следует за вами", "Pet is following you" }, { "Питомец остаётся на месте", "Pet is staying here" }
            } },
            { "Czech", new Dictionary<string, string> {
                { "Следуй за мной", "Následuj mě" }, { "Надеть седло", "Nasadit sedlo" }, { "Закрыть", "Zavřít" }, { "Переименовать", "Přejmenovat" }, { "Посадить на корабль", "Nalodit" }, { "Стой на месте", "Zůstaň zde" }, { "Спустить с корабля", "Vylodit" }, { "Снять седло", "Sundat sedlo" }, { "Голоден", "Hladový" }, { "Сыт", "Sytý" }, { "Приручен", "Ochočený" }, { "Беременность", "Březost" }, { "Приласкать", "Pohladit" }, { "Стоять", "Zůstat" }, { "Следовать", "Následovat" }, { "Меню взаимодействия", "Nabídka interakcí" },
                { "Не найден компонент седла", "Saddle component not found" }, { "Невозможно снять седло: API игры изменился", "Cannot remove saddle: game API changed" }, { "В инвентаре нет подходящего седла", "No suitable saddle in inventory" }, { "Невозможно надеть седло: API игры изменился", "Cannot equip saddle: game API changed" }, { "Не удалось надеть седло", "Failed to equip saddle" }, { "Ошибка седла — см. BepInEx LogOutput.log", "Saddle error — see BepInEx LogOutput.log" }, { "Не удалось открыть стандартное переименование — см. лог", "Could not open vanilla rename — see log" }, { "Питомец не найден. Подойдите ближе и наведитесь на животное", "Pet not found. Move closer and aim at the animal" }, { "Животное не приручено", "Animal is not tamed" }, { "Нет безопасного берега для высадки", "No safe shore for disembarking" }, { "Питомец высажен на берег", "Pet disembarked ashore" }, { "Рядом нет подходящего корабля", "No suitable ship nearby" }, { "Это животное нельзя перевозить на данном корабле", "This animal cannot travel on this ship" }, { "На корабле недостаточно места", "Not enough room on the ship" }, { "Не удалось найти место на палубе", "Could not find room on deck" }, { "Питомец привязан к мачте", "Pet secured to the mast" }, { "Наведитесь на приручённого питомца", "Aim at a tamed pet" }, { "Сначала высадите питомца с корабля", "Disembark the pet first" }, { "Питомец следует за вами", "Pet is following you" }, { "Питомец остаётся на месте", "Pet is staying here" }
            } },
            { "Hungarian", new Dictionary<string, string> {
                { "Следуй за мной", "Kövess" }, { "Надеть седло", "Nyereg fel" }, { "Закрыть", "Bezárás" }, { "Переименовать", "Átnevezés" }, { "Посадить на корабль", "Hajóra szállás" }, { "Стой на месте", "Maradj itt" }, { "Спустить с корабля", "Partra szállás" }, { "Снять седло", "Nyereg le" }, { "Голоден", "Éhes" }, { "Сыт", "Jóllakott" }, { "Приручен", "Szelídített" }, { "Беременность", "Vemhes" }, { "Приласкать", "Simogatás" }, { "Стоять", "Marad" }, { "Следовать", "Követ" }, { "Меню взаимодействия", "Interakciós menü" },
                { "Не найден компонент седла", "Saddle component not found" }, { "Невозможно снять седло: API игры изменился", "Cannot remove saddle: game API changed" }, { "В инвентаре нет подходящего седла", "No suitable saddle in inventory" }, { "Невозможно надеть седло: API игры изменился", "Cannot equip saddle: game API changed" }, { "Не удалось надеть седло", "Failed to equip saddle" }, { "Ошибка седла — см. BepInEx LogOutput.log", "Saddle error — see BepInEx LogOutput.log" }, { "Не удалось открыть стандартное переименование — см. лог", "Could not open vanilla rename — see log" }, { "Питомец не найден. Подойдите ближе и наведитесь на животное", "Pet not found. Move closer and aim at the animal" }, { "Животное не приручено", "Animal is not tamed" }, { "Нет безопасного берега для высадки", "No safe shore for disembarking" }, { "Питомец высажен на берег", "Pet disembarked ashore" }, { "Рядом нет подходящего корабля", "No suitable ship nearby" }, { "Это животное нельзя перевозить на данном корабле", "This animal cannot travel on this ship" }, { "На корабле недостаточно места", "Not enough room on the ship" }, { "Не удалось найти место на палубе", "Could not find room on deck" }, { "Питомец привязан к мачте", "Pet secured to the mast" }, { "Наведитесь на приручённого питомца", "Aim at a tamed pet" }, { "Сначала высадите питомца с корабля", "Disembark the pet first" }, { "Питомец следует за вами", "Pet is following you" }, { "Питомец остаётся на месте", "Pet is staying here" }
            } },
            { "Finnish", new Dictionary<string, string> {
                { "Следуй за мной", "Seuraa minua" }, { "Надеть седло", "Laita satula" }, { "Закрыть", "Sulje" }, { "Переименовать", "Nimeä uudelleen" }, { "Посадить на корабль", "Nouse laivaan" }, { "Стой на месте", "Pysy tässä" }, { "Спустить с корабля", "Poistu laivasta" }, { "Снять седло", "Poista satula" }, { "Голоден", "Nälkäinen" }, { "Сыт", "Kylläinen" }, { "Приручен", "Kesytetty" }, { "Беременность", "Tiineenä" }, { "Приласкать", "Silitä" }, { "Стоять", "Pysy" }, { "Следовать", "Seuraa" }, { "Меню взаимодействия", "Toimintovalikko" },
                { "Не найден компонент седла", "Saddle component not found" }, { "Невозможно снять седло: API игры изменился", "Cannot remove saddle: game API changed" }, { "В инвентаре нет подходящего седла", "No suitable saddle in inventory" }, { "Невозможно надеть седло: API игры изменился", "Cannot equip saddle: game API changed" }, { "Не удалось надеть седло", "Failed to equip saddle" }, { "Ошибка седла — см. BepInEx LogOutput.log", "Saddle error — see BepInEx LogOutput.log" }, { "Не удалось открыть стандартное переименование — см. лог", "Could not open vanilla rename — see log" }, { "Питомец не найден. Подойдите ближе и наведитесь на животное", "Pet not found. Move closer and aim at the animal" }, { "Животное не приручено", "Animal is not tamed" }, { "Нет безопасного берега для высадки", "No safe shore for disembarking" }, { "Питомец высажен на берег", "Pet disembarked ashore" }, { "Рядом нет подходящего корабля", "No suitable ship nearby" }, { "Это животное нельзя перевозить на данном корабле", "This animal cannot travel on this ship" }, { "На корабле недостаточно места", "Not enough room on the ship" }, { "Не удалось найти место на палубе", "Could not find room on deck" }, { "Питомец привязан к мачте", "Pet secured to the mast" }, { "Наведитесь на приручённого питомца", "Aim at a tamed pet" }, { "Сначала высадите питомца с корабля", "Disembark the pet first" }, { "Питомец следует за вами", "Pet is following you" }, { "Питомец остаётся на месте", "Pet is staying here" }
            } },
            { "Danish", new Dictionary<string, string> {
                { "Следуй за мной", "Følg mig" }, { "Надеть седло", "Sæt sadel på" }, { "Закрыть", "Luk" }, { "Переименовать", "Omdøb" }, { "Посадить на корабль", "Gå om bord" }, { "Стой на месте", "Bliv her" }, { "Спустить с корабля", "Gå fra borde" }, { "Снять седло", "Tag sadel af" }, { "Голоден", "Sulten" }, { "Сыт", "Mæt" }, { "Приручен", "Tæmmet" }, { "Беременность", "Drægtig" }, { "Приласкать", "Kæl" }, { "Стоять", "Bliv" }, { "Следовать", "Følg" }, { "Меню взаимодействия", "Interaktionsmenu" },
                { "Не найден компонент седла", "Saddle component not found" }, { "Невозможно снять седло: API игры изменился", "Cannot remove saddle: game API changed" }, { "В инвентаре нет подходящего седла", "No suitable saddle in inventory" }, { "Невозможно надеть седло: API игры изменился", "Cannot equip saddle: game API changed" }, { "Не удалось надеть седло", "Failed to equip saddle" }, { "Ошибка седла — см. BepInEx LogOutput.log", "Saddle error — see BepInEx LogOutput.log" }, { "Не удалось открыть стандартное переименование — см. лог", "Could not open vanilla rename — see log" }, { "Питомец не найден. Подойдите ближе и наведитесь на животное", "Pet not found. Move closer and aim at the animal" }, { "Животное не приручено", "Animal is not tamed" }, { "Нет безопасного берега для высадки", "No safe shore for disembarking" }, { "Питомец высажен на берег", "Pet disembarked ashore" }, { "Рядом нет подходящего корабля", "No suitable ship nearby" }, { "Это животное нельзя перевозить на данном корабле", "This animal cannot travel on this ship" }, { "На корабле недостаточно места", "Not enough room on the ship" }, { "Не удалось найти место на палубе", "Could not find room on deck" }, { "Питомец привязан к мачте", "Pet secured to the mast" }, { "Наведитесь на приручённого питомца", "Aim at a tamed pet" }, { "Сначала высадите питомца с корабля", "Disembark the pet first" }, { "Питомец следует за вами", "Pet is following you" }, { "Питомец остаётся на месте", "Pet is staying here" }
            } },
            { "Norwegian", new Dictionary<string, string> {
                { "Следуй за мной", "Følg meg" }, { "Надеть седло", "Sett på sal" }, { "Закрыть", "Lukk" }, { "Переименовать", "Gi nytt navn" }, { "Посадить на корабль", "Gå om bord" }, { "Стой на месте", "Bli her" }, { "Спустить с корабля", "Gå i land" }, { "Снять седло", "Ta av sal" }, { "Голоден", "Sulten" }, { "Сыт", "Mett" }, { "Приручен", "Temmet" }, { "Беременность", "Drektig" }, { "Приласкать", "Klapp" }, { "Стоять", "Bli" }, { "Следовать", "Følg" }, { "Меню взаимодействия", "Interaksjonsmeny" },
                { "Не найден компонент седла", "Saddle component not found" }, { "Невозможно снять седло: API игры изменился", "Cannot remove saddle: game API changed" }, { "В инвентаре нет подходящего седла", "No suitable saddle in inventory" }, { "Невозможно надеть седло: API игры изменился", "Cannot equip saddle: game API changed" }, { "Не удалось надеть седло", "Failed to equip saddle" }, { "Ошибка седла — см. BepInEx LogOutput.log", "Saddle error — see BepInEx LogOutput.log" }, { "Не удалось открыть стандартное переименование — см. лог", "Could not open vanilla rename — see log" }, { "Питомец не найден. Подойдите ближе и наведитесь на животное", "Pet not found. Move closer and aim at the animal" }, { "Животное не приручено", "Animal is not tamed" }, { "Нет безопасного берега для высадки", "No safe shore for disembarking" }, { "Питомец высажен на берег", "Pet disembarked ashore" }, { "Рядом нет подходящего корабля", "No suitable ship nearby" }, { "Это животное нельзя перевозить на данном корабле", "This animal cannot travel on this ship" }, { "На корабле недостаточно места", "Not enough room on the ship" }, { "Не удалось найти место на палубе", "Could not find room on deck" }, { "Питомец привязан к мачте", "Pet secured to the mast" }, { "Наведитесь на приручённого питомца", "Aim at a tamed pet" }, { "Сначала высадите питомца с корабля", "Disembark the pet first" }, { "Питомец следует за вами", "Pet is following you" }, { "Питомец остаётся на месте", "Pet is staying here" }
            } }
        };
        /// <summary>
        /// Last language seen by RefreshLanguage. "Russian" makes Tr return keys unchanged; any
        /// name without a table keeps its real name here but uses the English table.
        /// </summary>
        private static string cachedLanguage = "English";
        /// <summary>
        /// A negative value forces RefreshLanguage to query the game on its first call instead of
        /// waiting a second.
        /// </summary>
        private static float nextLanguageCheck = -1f;
        /// <summary>
        /// Table Tr reads first; it is replaced whenever RefreshLanguage sees a new language.
        /// </summary>
        private static Dictionary<string, string> activeTranslations = Translations["English"];
        /// <summary>
        /// Per-key results for the current language. It is cleared on a language change and after
        /// the feeding strings are merged, so an earlier fallback result is never served stale.
        /// </summary>
        private static readonly Dictionary<string, string> translatedCache = new Dictionary<string, string>();
        /// <summary>
        /// Player ZDO key holding the network time, in ticks, when hand feeding began; 0 means not
        /// feeding. Every client compares it with its own network time in RefreshHandFeedPoses to
        /// decide whether that player needs a HandFeedPose.
        /// </summary>
        internal const string FeedStartKey = "ppt_handfeed_start";
        /// <summary>
        /// Player ZDO key holding the prefab name of the food being offered, written at feeding
        /// start.
        /// </summary>
        internal const string FeedFoodKey = "ppt_handfeed_food";
        /// <summary>
        /// Player ZDO key set false at feeding start and true once the transaction commits.
        /// </summary>
        internal const string FeedBiteKey = "ppt_handfeed_bite";
        /// <summary>
        /// Seconds the player must hold still before the food is consumed. Any cancel condition
        /// inside this window aborts with nothing taken from the inventory.
        /// </summary>
        internal const float FeedBiteDelay = 2.0f;
        /// <summary>
        /// Total pose length in seconds, counted from the start. After a bite at 2.0 s,
        /// FeedFromHand keeps the pose for the remaining 0.85 s, and RefreshHandFeedPoses adds
        /// remote poses only within this window.
        /// </summary>
        internal const float FeedDuration = 2.85f;
        /// <summary>
        /// True while a FeedFromHand coroutine owns the feeding state. It blocks a second feed and
        /// a wheel open, blocks attacks through the patches, and clearing it from CancelHandFeed
        /// makes the wait loop abort on its next frame.
        /// </summary>
        private bool handFeeding;
        /// <summary>
        /// Result of HideHandItems. RestoreFeedingHand re-shows the hand items only when this is
        /// true, so a feed that never hid them does not re-equip anything.
        /// </summary>
        private bool feedingHandsHidden;
        /// <summary>
        /// Unscaled time of the next RefreshHandFeedPoses scan, giving a 0.15 s cadence.
        /// </summary>
        private float feedPoseScanAt;
        /// <summary>
        /// Player whose hand and ZDO flag CancelHandFeed must restore if feeding is aborted from
        /// outside the coroutine.
        /// </summary>
        private Player feedingPlayer;
        /// <summary>
        /// Reflection handles for the game's Localization singleton, resolved once by
        /// RefreshLanguage and reused on every later check.
        /// </summary>
        private static Type localizationType;
        private static FieldInfo localizationInstanceField;
        private static PropertyInfo localizationInstanceProperty;
        private static MethodInfo selectedLanguageMethod;
        /// <summary>
        /// Set before the lookup runs, so a missing type or method is looked up only once rather
        /// than on every one-second check.
        /// </summary>
        private static bool localizationReflectionInitialized;
        /// <summary>
        /// Merges the eight hand-feeding strings into every language table. Awake calls it before
        /// anything translates, so the first Tr of a feeding message already finds the entry.
        /// </summary>
        private static void InitializeFeedingTranslations() {
            // Order matters: each language array below is matched to these keys by index. A new
            // key must be appended here and at the same position in every language array, or the
            // loop reads past a shorter array.
            string[] keys = { "Покормить", "Питомец уже сыт", "Нет подходящего корма", "Подойдите ближе к питомцу",
                "Кормление прервано", "Питомец поел с руки", "Не удалось начать кормление",
                "Не удалось покормить питомца" };
            // Each language name here is used as an indexer into Translations, so a name missing
            // from that table throws KeyNotFoundException during Awake.
            Dictionary<string, string[]> values = new Dictionary<string, string[]> {
                { "English", new [] { "Feed", "Your pet is already fed", "No suitable food in your inventory",
                    "Move closer to your pet", "Feeding cancelled", "Your pet ate from your hand",
                    "Could not start feeding", "Could not feed your pet" } },
                { "German", new [] { "Füttern", "Dein Tier ist bereits satt", "Kein geeignetes Futter im Inventar",
                    "Geh näher an dein Tier heran", "Füttern abgebrochen", "Dein Tier hat aus deiner Hand gefressen",
                    "Füttern konnte nicht gestartet werden", "Dein Tier konnte nicht gefüttert werden" } },
                { "French", new [] { "Nourrir", "Votre animal est déjà rassasié", "Aucune nourriture adaptée dans l’inventaire",
                    "Rapprochez-vous de votre animal", "Nourrissage annulé", "Votre animal a mangé dans votre main",
                    "Impossible de commencer le nourrissage", "Impossible de nourrir votre animal" } },
                { "Spanish", new [] { "Alimentar", "Tu mascota ya está saciada", "No tienes comida adecuada en el inventario",
                    "Acércate a tu mascota", "Alimentación cancelada", "Tu mascota ha comido de tu mano",
                    "No se pudo empezar a alimentar", "No se pudo alimentar a tu mascota" } },
                { "Italian", new [] { "Nutri", "Il tuo animale è già sazio", "Nessun cibo adatto nell’inventario",
                    "Avvicinati al tuo animale", "Alimentazione annullata", "Il tuo animale ha mangiato dalla tua mano",
                    "Impossibile iniziare a nutrire", "Impossibile nutrire il tuo animale" } },
                { "Portuguese", new [] { "Alimentar", "O teu animal já está saciado", "Não há comida adequada no inventário",
                    "Aproxima-te do teu animal", "Alimentação cancelada", "O teu animal comeu da tua mão",
                    "Não foi possível começar a alimentar", "Não foi possível alimentar o teu animal" } },
                { "Brazilian", new [] { "Alimentar", "Seu animal já está saciado", "Não há comida adequada no inventário",
                    "Aproxime-se do seu animal", "Alimentação cancelada", "Seu animal comeu da sua mão",
                    "Não foi possível começar a alimentar", "Não foi possível alimentar seu animal" } },
                { "Polish", new [] { "Nakarm", "Twoje zwierzę jest już najedzone", "Brak odpowiedniej karmy w ekwipunku",
                    "Podejdź bliżej swojego zwierzęcia", "Karmienie przerwane", "Twoje zwierzę zjadło ci z ręki",
                    "Nie udało się rozpocząć karmienia", "Nie udało się nakarmić zwierzęcia" } },
                { "Ukrainian", new [] { "Нагодувати", "Улюбленець уже ситий", "Немає відповідного корму в інвентарі",
                    "Підійдіть ближче до улюбленця", "Годування перервано", "Улюбленець поїв з руки",
                    "Не вдалося розпочати годування", "Не вдалося нагодувати улюбленця" } },
                { "Swedish", new [] { "Mata", "Ditt djur är redan mätt", "Ingen lämplig mat i inventariet",
                    "Gå närmare ditt djur", "Matningen avbröts", "Ditt djur åt ur din hand",
                    "Kunde inte börja mata", "Kunde inte mata ditt djur" } },
                { "Dutch", new [] { "Voeren", "Je dier heeft al genoeg gegeten", "Geen geschikt voer in je inventaris",
                    "Ga dichter bij je dier staan", "Voeren geannuleerd", "Je dier heeft uit je hand gegeten",
                    "Kon niet beginnen met voeren", "Kon je dier niet voeren" } },
                { "Japanese", new [] { "餌をあげる", "ペットはすでに満腹です", "インベントリに適切な餌がありません",
                    "ペットに近づいてください", "餌やりを中断しました", "ペットが手から餌を食べました",
                    "餌やりを開始できませんでした", "ペットに餌をあげられませんでした" } },
                { "Korean", new [] { "먹이 주기", "반려동물이 이미 배가 부릅니다", "인벤토리에 알맞은 먹이가 없습니다",
                    "반려동물에게 더 가까이 가세요", "먹이 주기가 취소되었습니다", "반려동물이 손에서 먹이를 먹었습니다",
                    "먹이 주기를 시작할 수 없습니다", "반려동물에게 먹이를 줄 수 없습니다" } },
                { "Chinese", new [] { "喂食", "宠物已经吃饱了", "物品栏中没有合适的食物", "请靠近宠物", "喂食已取消",
                    "宠物从你手中吃下了食物", "无法开始喂食", "无法给宠物喂食" } },
                { "Turkish", new [] { "Besle", "Hayvanın zaten tok", "Envanterinde uygun yiyecek yok", "Hayvanına yaklaş",
                    "Besleme iptal edildi", "Hayvanın elinden yedi", "Besleme başlatılamadı", "Hayvanın beslenemedi" } },
                { "Czech", new [] { "Nakrmit", "Tvé zvíře je už syté", "V inventáři není vhodné krmivo", "Přistup blíž ke svému zvířeti",
                    "Krmení přerušeno", "Tvé zvíře se najedlo z ruky", "Krmení se nepodařilo zahájit", "Zvíře se nepodařilo nakrmit" } },
                { "Hungarian", new [] { "Etetés", "Az állatod már jóllakott", "Nincs megfelelő eledel a leltárban", "Menj közelebb az állatodhoz",
                    "Etetés megszakítva", "Az állatod a kezedből evett", "Nem sikerült elkezdeni az etetést", "Nem sikerült megetetni az állatodat" } },
                { "Finnish", new [] { "Ruoki", "Eläimesi on jo kylläinen", "Tavaroissasi ei ole sopivaa ruokaa", "Mene lähemmäs eläintäsi",
                    "Ruokinta keskeytettiin", "Eläimesi söi kädestäsi", "Ruokintaa ei voitu aloittaa", "Eläintäsi ei voitu ruokkia" } },
                { "Danish", new [] { "Fodr", "Dit dyr er allerede mæt", "Ingen passende mad i inventaret", "Gå tættere på dit dyr",
                    "Fodring afbrudt", "Dit dyr spiste af din hånd", "Kunne ikke begynde at fodre", "Kunne ikke fodre dit dyr" } },
                { "Norwegian", new [] { "Mat", "Dyret ditt er allerede mett", "Ingen egnet mat i inventaret", "Gå nærmere dyret ditt",
                    "Mating avbrutt", "Dyret ditt spiste fra hånden din", "Kunne ikke starte matingen", "Kunne ikke mate dyret ditt" } }
            };
            // The indexer assignment adds or overwrites entries, so calling this twice only
            // rewrites the same values.
            foreach (KeyValuePair<string, string[]> language in values)
                for (int index = 0; index < keys.Length; index++)
                    Translations[language.Key][keys[index]] = language.Value[index];
            // Drops results cached before the merge; otherwise a feeding key looked up earlier
            // would keep returning its untranslated source text.
            translatedCache.Clear();
        }
        /// <summary>
        /// Reflection handle for Humanoid.ShowHandItems(bool, bool); it is null when no method with
        /// that signature exists. FeedFromHand refuses to start in that case, because the hidden
        /// hand items could not be shown again afterwards.
        /// </summary>
        private static readonly MethodInfo ShowRightHand = AccessTools.Method(
            typeof(Humanoid), "ShowHandItems", new[] { typeof(bool), typeof(bool) });
        /// <summary>
        /// Seat grid for one ship and species, used by FindDeckSpot.
        /// </summary>
        private struct DeckLayout
        {
            /// <summary>
            /// Side is the distance of both seat columns from the keel line, Rows are the fore/aft
            /// local z values of the seat rows, and Spacing is the minimum horizontal distance kept
            /// from any seat already taken.
            /// </summary>
            public float Side;
            public float[] Rows;
            public float Spacing;
            /// <summary>
            /// Rows is a params array, so new DeckLayout(.4f, .85f, 0) yields a single row at z = 0
            /// with columns at x = ±0.4.
            /// </summary>
            public DeckLayout(float side, float spacing, params float[] rows) { Side = side; Spacing = spacing; Rows = rows; }
        }
        /// <summary>
        /// Total weight each ship prefab can carry, checked against the sums from Weight. FindShip
        /// ignores ships not listed here, which is why TogglePet can index this table without a
        /// TryGetValue.
        /// </summary>
        internal static readonly Dictionary<string, int> Capacities = new Dictionary<string, int>
        { { "Raft", 1 }, { "Karve", 2 }, { "VikingShip", 6 }, { "VikingShip_Ashlands", 11 } };

        /// <summary>
        /// Matches by the shared item name rather than by reference, so any inventory stack whose
        /// shared name equals one of the AI's consumable prefabs counts. Any null along the way
        /// yields false.
        /// </summary>
        private static bool SuitablePetFood(MonsterAI ai, ItemDrop.ItemData item) {
            if (!ai || item == null || item.m_shared == null || ai.m_consumeItems == null) return false;
            foreach (ItemDrop consumable in ai.m_consumeItems)
                if (consumable && consumable.m_itemData != null && consumable.m_itemData.m_shared != null && consumable.m_itemData.m_shared.m_name == item.m_shared.m_name) return true;
            return false;
        }
        /// <summary>
        /// Returns the first inventory item, in GetAllItems order, with a positive stack that the
        /// pet's MonsterAI accepts. Returns null when the pet has no MonsterAI or consume list, or
        /// the player is missing.
        /// </summary>
        private static ItemDrop.ItemData FindPetFood(Character animal, Player player) {
            MonsterAI ai = animal ? animal.GetComponent<MonsterAI>() : null;
            if (!ai || ai.m_consumeItems == null || ai.m_consumeItems.Count == 0 || !player) return null;
            foreach (ItemDrop.ItemData item in player.GetInventory().GetAllItems())
                if (item != null && item.m_stack > 0 && item.m_shared != null && SuitablePetFood(ai, item)) return item;
            return null;
        }
        /// <summary>
        /// Reach is the larger of 2.8 m and the pet's radius plus 1.4 m. A radius of 0.5 gives 2.8
        /// m; a radius of 2.0 gives 3.4 m, so large animals can be fed from their flank.
        /// </summary>
        private static bool InHandFeedRange(Player player, Character animal) =>
            player && animal && Vector3.Distance(player.transform.position, animal.transform.position) <= Mathf.Max(2.8f, animal.GetRadius() + 1.4f);
        /// <summary>
        /// Every feeding message goes through Tr, so callers pass Russian source keys and the
        /// player sees the active language.
        /// </summary>
        private static void FeedMessage(string text) {
            if (MessageHud.instance) MessageHud.instance.ShowMessage(MessageHud.MessageType.Center, Tr(text), 0, null, false);
        }
        /// <summary>
        /// Hand feeding runs as a coroutine. It validates the player, pet, range, hunger and food;
        /// takes the pet's ZDO ownership; waits FeedBiteDelay while the player holds still; then
        /// commits the inventory removal and the consume callback as one transaction, with a refund
        /// path. The finally block clears the pose, the hand state and the hold on every exit.
        /// </summary>
        private IEnumerator FeedFromHand(Character animal) {
            // Feeding always acts for the local player.
            Player player = Player.m_localPlayer;
            Tameable tame = animal ? animal.GetComponent<Tameable>() : null;
            MonsterAI ai = animal ? animal.GetComponent<MonsterAI>() : null;
            ZNetView view = animal ? animal.GetComponent<ZNetView>() : null;
            // Leaves without touching any state when a feed is already running or a required
            // component is missing, so the finally block below never runs for these exits.
            if (handFeeding || !player || !animal || !tame || !ai || !view || !view.IsValid() || !animal.IsTamed()) yield break;
            // The player must be in a neutral state; dodging, attacking, teleporting or swimming
            // ends the request silently.
            if (player.IsDead() || player.InAttack() || player.InDodge() || player.IsTeleporting() || player.IsSwimming()) yield break;
            // Checks run from cheapest to most specific: range, then hunger, then food, so the
            // player sees the most relevant reason first.
            if (!InHandFeedRange(player, animal)) { FeedMessage("Подойдите ближе к питомцу"); yield break; }
            if (!tame.IsHungry()) { FeedMessage("Питомец уже сыт"); yield break; }
            ItemDrop.ItemData food = FindPetFood(animal, player);
            if (food == null) { FeedMessage("Нет подходящего корма"); yield break; }
            // Captured once so the transaction lambdas check and change the same inventory the
            // food came from.
            Inventory inventory = player.GetInventory();
            // The drop prefab supplies the ItemDrop handed to the consume callback and the name
            // written to the ZDO.
            GameObject prefab = food.m_dropPrefab;
            // A missing drop prefab, a prefab without ItemDrop, or no way to restore the hand
            // items stops the feed before any state is set.
            if (!prefab || !prefab.GetComponent<ItemDrop>() || ShowRightHand == null) { FeedMessage("Не удалось начать кормление"); yield break; }
            // From here on, the try/finally owns cleanup: the flags, the hold started by
            // BeginPetInteractionHold, and any pose are reset on every exit.
            handFeeding = true;
            feedingPlayer = player;
            BeginPetInteractionHold(animal);
            // Starts null so the finally block destroys a pose only after one has been obtained.
            HandFeedPose pose = null;
            try {
                // The ZDO writes and the consume callback act on the pet's ZDO, so this client
                // must become its owner first.
                if (!view.IsOwner()) view.ClaimOwnership();
                // Waits at most one second of unscaled time, one frame at a time, for ownership to
                // transfer.
                float waitUntil = Time.unscaledTime + 1f;
                while (view && view.IsValid() && !view.IsOwner() && Time.unscaledTime < waitUntil) yield return null;
                // Re-checks everything the wait could have changed: the view, ownership, death and
                // range.
                if (!view || !view.IsValid() || !view.IsOwner() || player.IsDead() || !InHandFeedRange(player, animal)) { FeedMessage("Не удалось начать кормление"); yield break; }
                // The feeding keys go on the player's own ZDO, which only its owner may write;
                // without ownership the feed stops quietly.
                ZNetView playerView = player.GetComponent<ZNetView>();
                if (!playerView || !playerView.IsValid() || !playerView.IsOwner()) yield break;
                // Reuses a pose that RefreshHandFeedPoses may already have added to this player,
                // otherwise adds one.
                pose = player.GetComponent<HandFeedPose>();
                if (!pose) pose = player.gameObject.AddComponent<HandFeedPose>();
                // Prepare returning false means the arm rig is not one the pose supports, so the
                // feed is reported as not started.
                if (!pose.Prepare(player)) {
                    Logger.LogWarning("Hand feeding: unsupported player arm skeleton");
                    FeedMessage("Не удалось начать кормление"); yield break;
                }
                Logger.LogInfo("Hand feeding: " + PrefabName(animal.gameObject) + " <- " + PrefabName(prefab) + "; arm=" + pose.RigDescription);
                // Remembers whether hand items were actually hidden, so RestoreFeedingHand only
                // reverses what happened here.
                feedingHandsHidden = player.HideHandItems(true, false);
                ZDO zdo = playerView.GetZDO();
                // The food name and a cleared bite flag are written before the start time, the key
                // other clients scan.
                zdo.Set(FeedFoodKey, PrefabName(prefab));
                zdo.Set(FeedBiteKey, false);
                // Network time is used rather than local time so each client's elapsed time is
                // measured on the same clock in RefreshHandFeedPoses.
                zdo.Set(FeedStartKey, ZNet.instance.GetTime().Ticks);
                // Reference point for the 0.4 m movement limit during the wait.
                Vector3 startPosition = player.transform.position;
                // Start of the pose in unscaled time; both the bite delay and the final
                // FeedDuration wait are measured from it.
                float began = Time.unscaledTime;
                // Polled once per frame for FeedBiteDelay seconds; any failed condition cancels
                // before anything is consumed.
                while (Time.unscaledTime - began < FeedBiteDelay) {
                    // handFeeding is cleared by CancelHandFeed, so clearing it from elsewhere ends
                    // this loop here. Escape, moving more than 0.4 m from the start, leaving range
                    // or losing ownership also cancel.
                    if (!handFeeding || !player || player.IsDead() || player.InAttack() || player.InDodge() || player.IsTeleporting()
                        || Input.GetKeyDown(KeyCode.Escape) || Vector3.Distance(startPosition, player.transform.position) > .4f
                        || !animal || !InHandFeedRange(player, animal) || !view || !view.IsValid() || !view.IsOwner()) {
                        // yield break inside the try still runs the finally block, so a cancelled
                        // feed restores the hand and releases the hold.
                        FeedMessage("Кормление прервано"); yield break;
                    }
                    yield return null;
                }
                // A one-item copy of the food is prepared before the removal, so the refund action
                // has an item to give back.
                ItemDrop.ItemData refund = food.Clone();
                refund.m_stack = 1;
                Exception callbackError;
                // Commit receives, in order: a precondition re-checking every feeding requirement,
                // the removal of one food item, the consume call on the AI, a success test that
                // the pet is no longer hungry, and a refund action. Only its bool result and the
                // out error are read here.
                bool fed = FeedTransaction.Commit(
                    () => player && !player.IsDead() && animal && animal.IsTamed() && tame && tame.IsHungry() && view && view.IsValid() && view.IsOwner()
                        && InHandFeedRange(player, animal) && inventory.ContainsItem(food) && food.m_stack > 0 && ai && SuitablePetFood(ai, food),
                    () => inventory.RemoveOneItem(food),
                    () => {
                        // Throws rather than doing nothing, so a missing callback is not taken as
                        // a completed feed and surfaces through the out error.
                        if (ai.m_onConsumedItem == null) throw new InvalidOperationException("Missing consume callback");
                        // The callback receives the prefab's ItemDrop, not the inventory item,
                        // matching what the AI's consume list holds.
                        ai.m_onConsumedItem(prefab.GetComponent<ItemDrop>());
                    },
                    () => tame && !tame.IsHungry(),
                    () => { if (!inventory.AddItem(refund)) ItemDrop.DropItem(refund, 1, player.transform.position + Vector3.up, Quaternion.identity); },
                    out callbackError);
                // A callback exception is only logged; the feed result itself comes from the
                // returned bool.
                if (callbackError != null) Logger.LogWarning("Hand feeding callback: " + callbackError);
                if (!fed) { FeedMessage("Не удалось покормить питомца"); yield break; }
                // Set only after a committed feed, so the bite flag never reports a consumption
                // that was rolled back.
                zdo.Set(FeedBiteKey, true);
                Logger.LogInfo("Hand feeding success: consumed one " + PrefabName(prefab));
                // The consume effects list lives on Humanoid, so a pet that is not a Humanoid just
                // skips the effect and still gets the animation trigger.
                Humanoid humanoid = animal as Humanoid;
                // The effects are cosmetic, so a failure is logged without undoing the feed that
                // already succeeded.
                try {
                    if (humanoid) humanoid.m_consumeItemEffects.Create(animal.transform.position, Quaternion.identity, null, 1f, -1, default(ZDOID));
                    ZSyncAnimation animation = animal.GetComponent<ZSyncAnimation>();
                    if (animation) animation.SetTrigger("consume");
                } catch (Exception exception) { Logger.LogWarning("Hand feeding consume visuals: " + exception.Message); }
                // The message appears at the bite, while the pose keeps running until
                // FeedDuration.
                FeedMessage("Питомец поел с руки");
                while (player && !player.IsDead() && Time.unscaledTime - began < FeedDuration) yield return null;
            } finally {
                // Runs on every exit of the iterator, normal or by yield break. The start key goes
                // back to 0 so other clients stop adding the pose.
                if (player) {
                    ZNetView playerView = player.GetComponent<ZNetView>();
                    if (playerView && playerView.IsValid() && playerView.IsOwner()) playerView.GetZDO().Set(FeedStartKey, 0L);
                    // Brings back hand items only if this feed hid them.
                    RestoreFeedingHand(player);
                }
                // Releases the pet hold, then clears the flags last so the wheel and attacks are
                // unblocked only after cleanup.
                ReleasePetInteractionHold();
                if (pose) Destroy(pose);
                feedingHandsHidden = false;
                handFeeding = false;
                feedingPlayer = null;
            }
        }
        /// <summary>
        /// Re-shows the hand items hidden for feeding. The flag is cleared before invoking, so a
        /// second call from CancelHandFeed and the finally block does nothing.
        /// </summary>
        private void RestoreFeedingHand(Player player) {
            if (!feedingHandsHidden) return;
            feedingHandsHidden = false;
            try {
                // ShowHandItems(true, false) mirrors the HideHandItems(true, false) call that hid
                // the items; a reflection failure is logged rather than thrown.
                if (player && !player.IsDead()) ShowRightHand?.Invoke(player, new object[] { true, false });
            } catch (Exception exception) { Logger.LogWarning("Restore hand equipment: " + exception.Message); }
        }
        /// <summary>
        /// Aborts a running feed from outside the coroutine: clearing handFeeding makes the wait
        /// loop stop on its next frame, while the hand and the start key are restored immediately
        /// in case the coroutine never resumes.
        /// </summary>
        private void CancelHandFeed() {
            handFeeding = false;
            if (!feedingPlayer) return;
            RestoreFeedingHand(feedingPlayer);
            ZNetView view = feedingPlayer.GetComponent<ZNetView>();
            if (view && view.IsValid() && view.IsOwner()) view.GetZDO().Set(FeedStartKey, 0L);
        }
        /// <summary>
        /// Lazily yields the HandFeedPose on each player that has one; OnDestroy uses it to remove
        /// every pose.
        /// </summary>
        private static IEnumerable<HandFeedPose> PlayerFeedPoses() {
            foreach (Player player in Player.GetAllPlayers()) {
                if (!player) continue;
                HandFeedPose pose = player.GetComponent<HandFeedPose>();
                if (pose) yield return pose;
            }
        }
        /// <summary>
        /// Every 0.15 s, gives each living player whose FeedStartKey shows a feed in progress a
        /// HandFeedPose, so other clients see the pose too. Players that already have a pose are
        /// skipped, which includes the local feeder.
        /// </summary>
        private void RefreshHandFeedPoses() {
            if (!ZNet.instance || Time.unscaledTime < feedPoseScanAt) return;
            feedPoseScanAt = Time.unscaledTime + .15f;
            // ZNet time ticks are 100 ns units; dividing the difference by 1e7 gives seconds.
            long now = ZNet.instance.GetTime().Ticks;
            foreach (Player player in Player.GetAllPlayers()) {
                if (!player || player.IsDead()) continue;
                ZNetView view = player.GetComponent<ZNetView>();
                if (!view || !view.IsValid()) continue;
                long start = view.GetZDO().GetLong(FeedStartKey, 0L);
                // A zero start maps to 99 s so it always counts as finished. A start 1.2 s ago
                // gives elapsed 1.2, which is below 2.85, so the pose is added.
                double elapsed = start == 0L ? 99d : (now - start) / 1e7;
                // A negative elapsed time, from a start ahead of this client's network clock, is
                // skipped rather than posed early.
                if (elapsed < 0d || elapsed >= FeedDuration || player.GetComponent<HandFeedPose>()) continue;
                HandFeedPose pose = player.gameObject.AddComponent<HandFeedPose>();
                // A rig that Prepare rejects gets no pose; the component is destroyed, so the next
                // scan tries again.
                if (!pose.Prepare(player)) Destroy(pose);
            }
        }
        /// <summary>
        /// Reads the game's selected language at most once per second of unscaled time via
        /// reflection, maps Chinese and Brazilian Portuguese variants to this plugin's table names,
        /// and swaps the active table only when the name changes.
        /// </summary>
        private static void RefreshLanguage() {
            float now = Time.unscaledTime;
            // The negative initial value skips the throttle on the very first call.
            if (nextLanguageCheck >= 0f && now < nextLanguageCheck) return;
            nextLanguageCheck = now + 1f;
            string language = "English";
            try {
                if (!localizationReflectionInitialized) {
                    // Marked as initialized before resolving, so a failed lookup leaves nulls that
                    // are not retried each second.
                    localizationReflectionInitialized = true;
                    localizationType = AccessTools.TypeByName("Localization");
                    if (localizationType != null) {
                        localizationInstanceField = localizationType.GetField("instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                        localizationInstanceProperty = localizationType.GetProperty("instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                        selectedLanguageMethod = AccessTools.Method(localizationType, "GetSelectedLanguage", Type.EmptyTypes);
                    }
                }
                // The static field is preferred over the property; with neither present, the
                // language stays "English".
                object instance = localizationInstanceField != null ? localizationInstanceField.GetValue(null) : localizationInstanceProperty != null ? localizationInstanceProperty.GetValue(null, null) : null;
                if (instance != null && selectedLanguageMethod != null) language = Convert.ToString(selectedLanguageMethod.Invoke(instance, null));
            } catch { language = cachedLanguage; }
            if (string.IsNullOrEmpty(language)) language = "English";
            // Example: "Chinese_Simplified" or "Chinese Traditional" both become "Chinese" and
            // share one table.
            if (language.Equals("Chinese Simplified", StringComparison.OrdinalIgnoreCase) || language.Equals("Chinese Traditional", StringComparison.OrdinalIgnoreCase)
                || language.Equals("Chinese_Simplified", StringComparison.OrdinalIgnoreCase)) language = "Chinese";
            if (language.Equals("Portuguese (Brazil)", StringComparison.OrdinalIgnoreCase) || language.Equals("Portuguese-Brazil", StringComparison.OrdinalIgnoreCase)) language = "Brazilian";
            // An unchanged language keeps the active table and its cache.
            if (string.Equals(cachedLanguage, language, StringComparison.OrdinalIgnoreCase)) return;
            cachedLanguage = language;
            // TryGetValue writes null on a miss, so the English table is assigned right after.
            // "Russian", for example, lands here, but Tr returns keys before using the table.
            if (!Translations.TryGetValue(language, out activeTranslations)) activeTranslations = Translations["English"];
            translatedCache.Clear();
        }
        /// <summary>
        /// Resolves a Russian source key in this order: the key itself when the language is
        /// Russian, the cache, the active table, the English table, and finally the key unchanged.
        /// With German active, "Покормить" resolves to "Füttern".
        /// </summary>
        private static string Tr(string key) {
            RefreshLanguage();
            if (cachedLanguage.Equals("Russian", StringComparison.OrdinalIgnoreCase)) return key;
            string result;
            if (translatedCache.TryGetValue(key, out result)) return result;
            // A key missing from both tables is cached as itself, so repeated misses cost one
            // lookup.
            if (!activeTranslations.TryGetValue(key, out result) && !Translations["English"].TryGetValue(key, out result)) result = key;
            translatedCache[key] = result;
            return result;
        }
        /// <summary>
        /// Instance is set before patching so the patches never see null once active. The feeding
        /// translations, icons and wheel textures are built before any patch can open the wheel.
        /// </summary>
        private void Awake()
        {
            Instance = this;
            InitializeFeedingTranslations();
            LoadPetIcons();
            LoadCommandIcons();
            LoadRadialSectors();
            harmony = new Harmony("perfect.pet.transit");
            // PatchAll applies every [HarmonyPatch] class in this assembly, including the nested
            // private classes below.
            harmony.PatchAll();
            Logger.LogInfo("Perfect Pet Transit 0.9.5 loaded; animated sector buttons");
        }

        /// <summary>
        /// Rewrites the hover prompt of supported tamed pets to show this plugin's E and Shift+E
        /// actions.
        /// </summary>
        [HarmonyPatch(typeof(Tameable), "GetHoverText")]
        private static class TameableHoverPatch
        {
            /// <summary>
            /// While the wheel is open the prompt is blanked. For supported tamed species, the
            /// vanilla lines are reduced to the name line, and two key hints are appended.
            /// </summary>
            private static void Postfix(Tameable __instance, ref string __result)
            {
                if (Plugin.Instance != null && Plugin.Instance.menuOpen) { __result = ""; return; }
                Character pet = __instance.GetComponent<Character>();
                // Weight below zero marks a species this plugin does not handle, and its prompt is
                // left untouched.
                if (!pet || !pet.IsTamed() || Plugin.Weight(Plugin.PrefabName(pet.gameObject)) < 0) return;
                // Replace vanilla/other-mod Tameable prompts so Perfect Pet
                // Transit owns the exclusive boar stroke and mount prompts.
                List<string> prompt = new List<string>();
                // Example: "Boar\n[E] Pet\n[Shift] Follow" keeps "Boar" as the first line, keeps
                // "[E] Pet" as an E line, and drops the Shift line; the [E] line is removed below,
                // leaving "Boar".
                foreach (string line in (__result ?? "").Split('\n'))
                {
                    // Any key-hint line (one with a [ ]) mentioning Shift or Alt, or one of the
                    // listed Russian command words, is dropped; the name line is kept.
                    if (line.IndexOf('[') >= 0 && (line.IndexOf("Shift", StringComparison.OrdinalIgnoreCase) >= 0
                        || line.IndexOf("Alt", StringComparison.OrdinalIgnoreCase) >= 0
                        || line.IndexOf("Посадить", StringComparison.OrdinalIgnoreCase) >= 0
                        || line.IndexOf("Высадить", StringComparison.OrdinalIgnoreCase) >= 0
                        || line.IndexOf("Следовать", StringComparison.OrdinalIgnoreCase) >= 0
                        || line.IndexOf("Оставаться", StringComparison.OrdinalIgnoreCase) >= 0)) continue;
                    // The first surviving line is always kept as the name line; later lines
                    // survive only when they carry [E], and those are then stripped, so only the
                    // name remains.
                    if (line.IndexOf("[E]", StringComparison.OrdinalIgnoreCase) >= 0 || prompt.Count == 0) prompt.Add(line);
                }
                // If every line was filtered out, the prefab name stands in as the header.
                if (prompt.Count == 0) prompt.Add(Plugin.PrefabName(pet.gameObject));
                prompt.RemoveAll(line => line.IndexOf("[E]", StringComparison.OrdinalIgnoreCase) >= 0);
                ZNetView view = pet.GetComponent<ZNetView>();
                // The E label reflects the current follow flag so it names the action the press
                // will perform.
                bool following = view && view.IsValid() && view.GetZDO().GetBool(Plugin.FollowKey, false);
                // Boar shows the petting label because Interact passes a Boar's E press to
                // vanilla; other species show Stay or Follow depending on the current follow
                // state.
                string primary = Plugin.PrefabName(pet.gameObject) == "Boar"
                    ? Plugin.Tr("Приласкать") : following ? Plugin.Tr("Стоять") : Plugin.Tr("Следовать");
                // Final prompt: the header line, then the E action, then Shift+E for the wheel.
                __result = string.Join("\n", prompt.ToArray())
                    + "\n[<color=yellow>E</color>] " + primary
                    + "\n[<color=yellow>Shift + E</color>] " + Plugin.Tr("Меню взаимодействия");
            }
        }

        /// <summary>
        /// Intercepts interaction with supported tamed pets: Shift or the alternate action opens
        /// the wheel, and E on rideable species or Wolf toggles follow.
        /// </summary>
        [HarmonyPatch(typeof(Tameable), "Interact")]
        private static class TameableInteractPatch
        {
            /// <summary>
            /// Returning true runs vanilla Interact; returning false skips it and reports __result
            /// instead.
            /// </summary>
            private static bool Prefix(Tameable __instance, Humanoid user, bool hold, bool alt, ref bool __result)
            {
                // With no plugin instance, or while nativeRenameInProgress is set, vanilla handles
                // the interaction untouched.
                if (Plugin.Instance == null || Plugin.Instance.nativeRenameInProgress) return true;
                Character pet = __instance.GetComponent<Character>();
                if (!pet || !pet.IsTamed() || Plugin.Weight(Plugin.PrefabName(pet.gameObject)) < 0) return true;
                // The alternate interaction or a held LeftShift/RightShift
                // opens the pet wheel.
                if (alt || Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    // Only the initial press opens the wheel; hold repeats are still consumed so
                    // vanilla does not also act on them.
                    if (!hold) Plugin.Instance.OpenPetMenu(pet);
                    __result = true; return false;
                }
                // Rideable species and Wolf toggle follow on E. Boar and hold events fall through
                // to vanilla.
                if (!hold && (Plugin.IsRideable(pet) || Plugin.PrefabName(pet.gameObject) == "Wolf")) {
                    ZNetView view = pet.GetComponent<ZNetView>();
                    if (view && view.IsValid()) Plugin.Instance.SetFollow(pet, !view.GetZDO().GetBool(Plugin.FollowKey, false));
                    __result = true; return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Icon order equals sector order for six-slot wheels, used for the rideable species; Close
        /// is slot 2 and Feed is always the last slot.
        /// </summary>
        private static readonly string[] WheelIconsSix = { "Follow", "Saddle", "Close", "Rename", "Ship", "Feed" };
        /// <summary>
        /// Five-slot order for species without saddles; ExecutePetCommand uses the same positions.
        /// </summary>
        private static readonly string[] WheelIconsFive = { "Follow", "Rename", "Close", "Ship", "Feed" };
        /// <summary>
        /// Opaque-pixel rectangle of each command icon, used to centre icons by their visible
        /// content rather than by their padded texture.
        /// </summary>
        private readonly Dictionary<string, Rect> commandVisibleBounds = new Dictionary<string, Rect>();
        private readonly Dictionary<string, Sprite> commandIcons = new Dictionary<string, Sprite>();
        /// <summary>
        /// Textures behind the command sprites, kept so OnDestroy can free them.
        /// </summary>
        private readonly List<Texture2D> commandTextures = new List<Texture2D>();
        /// <summary>
        /// Slot count of the open wheel, 5 or 6, chosen in OpenPetMenu. It selects the sector art,
        /// icon order, labels and the sector angle maths.
        /// </summary>
        private int wheelCount = 5;
        /// <summary>
        /// Returns the bounding box of pixels with alpha of at least 32, in texture coordinates
        /// with y counted from the bottom row. A 100×100 icon opaque over x 10–89 and y 20–79 gives
        /// Rect(10, 20, 80, 60).
        /// </summary>
        private static Rect VisibleCommandBounds(Texture2D texture) {
            Color32[] pixels = texture.GetPixels32();
            int left = texture.width, right = -1, bottom = texture.height, top = -1;
            for (int y = 0; y < texture.height; y++)
                for (int x = 0; x < texture.width; x++)
                    if (pixels[y * texture.width + x].a >= 32) {
                        left = Math.Min(left, x); right = Math.Max(right, x);
                        bottom = Math.Min(bottom, y); top = Math.Max(top, y);
                    }
            // No opaque pixel leaves right below left, and then the whole texture is used.
            return right < left ? new Rect(0, 0, texture.width, texture.height)
                : new Rect(left, bottom, right - left + 1, top - bottom + 1);
        }
        /// <summary>
        /// Uses the centroid distance of a circular sector with half-angle π/count, 2·sin(h)/(3h),
        /// scaled by a fixed ratio of about 414.5. For 5 slots, h is 0.628 and the result is about
        /// 0.624 × 414.5 ≈ 259 px; for 6 slots, about 0.637 × 414.5 ≈ 264 px.
        /// </summary>
        private static float CommandIconRadius(int count) {
            float half = Mathf.PI / count;
            return 2.0f * Mathf.Sin(half) / (3.0f * half) * 49265000f / 118851f;
        }
        /// <summary>
        /// Scales the texture to fit a size-by-size square and positions it so the visible
        /// content's centre lands on the given point. A 200×100 texture at size 124.8 scales by
        /// 0.624; with visible Rect(40, 10, 120, 80), the visible centre is (100, 50), so the rect
        /// starts 62.4 px left and 31.2 px above the point.
        /// </summary>
        private static Rect CenteredCommandRect(Vector2 center, float size, int width, int height, Rect visible) {
            float scale = Mathf.Min(size / width, size / height);
            float visibleCenterX = visible.x + visible.width * 0.5f;
            // Visible bounds count y from the bottom of the texture, while GUI rects count from
            // the top, hence the flip.
            float visibleCenterY = height - (visible.y + visible.height * 0.5f);
            return new Rect(center.x - visibleCenterX * scale,
                center.y - visibleCenterY * scale, width * scale, height * scale);
        }
        /// <summary>
        /// Maps a GUI-space cursor to a sector index, or −1 when the cursor is outside the ring.
        /// Sectors still highlighted are tested first, so a hovered sector that has grown and
        /// shifted keeps the cursor at its enlarged edge.
        /// </summary>
        private int SelectedWheelSector(Vector2 mouse) {
            Vector2 delta = mouse - new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
            // Cursor validation follows the selected trapezoid while respecting
            // its visible cellular gap. Nearest-centre scoring is deliberately
            // avoided: it can occasionally assign a boundary click to a
            // neighbouring pet command.
            for (int pass = 0; pass < 2; pass++)
                for (int sector = 0; sector < wheelCount; sector++) {
                    // Pass 0 looks only at highlighted sectors, pass 1 at the rest.
                    bool selected = sectorHover[sector] > 0.01f;
                    if (selected != (pass == 0)) continue;
                    // Undoes the hover transform drawn by DrawRadialSectors. For sector 0 fully
                    // hovered, a delta of (0, −300) minus the 3 px push of (0, −3) is (0, −297),
                    // and dividing by 1.035 gives about (0, −287).
                    Vector2 animatedDelta = (delta - SectorDirection(sector) * (3f * SectorAmount(sector))) / (1f + 0.035f * SectorAmount(sector));
                    // 145–374 px is the same ring band the artwork is cut to. y is negated because
                    // GUI y grows downward while RadialSector expects up to be positive.
                    if (animatedDelta.magnitude < 145f || animatedDelta.magnitude > 374f || RadialSector(animatedDelta.x, -animatedDelta.y, wheelCount) != sector) continue;
                    return sector;
                }
            return -1;
        }
        /// <summary>
        /// Runs the action for a sector index: Feed is the last slot, Follow is 0, Saddle is 1 on
        /// six-slot wheels, Rename is 3 or 1, Close is 2, Ship is 4 or 3.
        /// </summary>
        private void ExecutePetCommand(int sector) {
            // A pet that vanished since opening just closes the wheel.
            if (!menuPet) { ClosePetMenu(); return; }
            // The pet is captured before ClosePetMenu nulls menuPet. Closing releases the wheel's
            // hold, and FeedFromHand then starts its own.
            if (sector == wheelCount - 1) {
                Character animal = menuPet;
                ClosePetMenu();
                StartCoroutine(FeedFromHand(animal));
                return;
            }
            // Toggles follow from the ZDO's current flag, then closes.
            if (sector == 0) {
                ZNetView view = menuPet.GetComponent<ZNetView>();
                if (view && view.IsValid()) SetFollow(menuPet, !view.GetZDO().GetBool(FollowKey, false));
                ClosePetMenu(); return;
            }
            // Only six-slot wheels have a saddle slot at index 1.
            if (wheelCount == 6 && sector == 1) {
                Character animal = menuPet;
                ClosePetMenu();
                ToggleNativeSaddle(animal);
                return;
            }
            // On five-slot wheels Rename takes index 1 because there is no saddle slot.
            if (sector == (wheelCount == 6 ? 3 : 1)) {
                Character animal = menuPet;
                ClosePetMenu();
                // Keep the renamer out of the pointer event chain so UI state can
                // change safely. Its reflection failures remain explicitly logged.
                StartCoroutine(OpenNativeRenameNextFrame(animal)); return;
            }
            // Close is slot 2 on both wheels.
            if (sector == 2) { ClosePetMenu(); return; }
            // The ship toggle runs before ClosePetMenu clears menuPet.
            if (sector == (wheelCount == 6 ? 4 : 3)) { TogglePet(menuPet); ClosePetMenu(); }
        }
        /// <summary>
        /// Calls Tameable.HaveSaddle through reflection. A missing method, a non-bool return or an
        /// exception, which is logged, all count as no saddle.
        /// </summary>
        private static bool HasNativeSaddle(Tameable tameable) {
            if (!tameable) return false;
            try {
                MethodInfo haveSaddle = AccessTools.Method(typeof(Tameable), "HaveSaddle", Type.EmptyTypes);
                if (haveSaddle != null && haveSaddle.ReturnType == typeof(bool)) return (bool)haveSaddle.Invoke(tameable, null);
            } catch (Exception exception) { Instance.Logger.LogWarning("HaveSaddle: " + exception.Message); }
            return false;
        }
        /// <summary>
        /// Removes the saddle when one is present, through the Sadle component's Interact.
        /// Otherwise finds the matching saddle item in the inventory and passes it to
        /// Tameable.UseItem. Every reflection miss or failure shows a centre message instead of
        /// throwing.
        /// </summary>
        private void ToggleNativeSaddle(Character animal) {
            Player player = Player.m_localPlayer;
            Tameable tameable = animal ? animal.GetComponent<Tameable>() : null;
            if (!player || !animal || !tameable || !animal.IsTamed()) return;
            try {
                if (HasNativeSaddle(tameable)) {
                    // The Sadle is read from Tameable's m_saddle field; its own
                    // Interact(user,false,true) path performs the detach.
                    Sadle saddle = AccessTools.Field(typeof(Tameable), "m_saddle")?.GetValue(tameable) as Sadle;
                    // Falls back to a child Sadle component, inactive ones included, when the
                    // field is missing or empty.
                    if (!saddle) saddle = tameable.GetComponentInChildren<Sadle>(true);
                    if (!saddle) { MessageHud.instance?.ShowMessage(MessageHud.MessageType.Center, Tr("Не найден компонент седла"), 0, null, false); return; }
                    MethodInfo removeSaddle = AccessTools.Method(typeof(Sadle), "Interact", new[] { typeof(Humanoid), typeof(bool), typeof(bool) });
                    if (removeSaddle == null) { MessageHud.instance?.ShowMessage(MessageHud.MessageType.Center, Tr("Невозможно снять седло: API игры изменился"), 0, null, false); return; }
                    // Arguments are the player, hold = false and alt = true.
                    removeSaddle.Invoke(saddle, new object[] { player, false, true }); return;
                }
                string prefab = PrefabName(animal.gameObject);
                // Only Lox, Asksvin and Moose map to saddle items; any other species returns
                // without a message.
                string item = prefab == "Lox" ? "SaddleLox" : prefab == "Asksvin" ? "SaddleAsksvin" : prefab == "Moose" ? "SaddleMoose" : null;
                if (item == null) return;
                ItemDrop.ItemData saddleItem = null;
                foreach (ItemDrop.ItemData candidate in player.GetInventory().GetAllItems())
                    if (candidate?.m_dropPrefab && candidate.m_dropPrefab.name == item) { saddleItem = candidate; break; }
                if (saddleItem == null) { MessageHud.instance?.ShowMessage(MessageHud.MessageType.Center, Tr("В инвентаре нет подходящего седла"), 0, null, false); return; }
                MethodInfo useItem = AccessTools.Method(typeof(Tameable), "UseItem", new[] { typeof(Humanoid), typeof(ItemDrop.ItemData) });
                if (useItem == null) { MessageHud.instance?.ShowMessage(MessageHud.MessageType.Center, Tr("Невозможно надеть седло: API игры изменился"), 0, null, false); return; }
                object accepted = useItem.Invoke(tameable, new object[] { player, saddleItem });
                // Only an explicit false result reports failure; a void or non-bool return is
                // taken as accepted.
                if (accepted is bool success && !success) MessageHud.instance?.ShowMessage(MessageHud.MessageType.Center, Tr("Не удалось надеть седло"), 0, null, false);
            } catch (Exception exception) {
                Instance.Logger.LogError("Saddle action failed: " + exception);
                MessageHud.instance?.ShowMessage(MessageHud.MessageType.Center, Tr("Ошибка седла — см. BepInEx LogOutput.log"), 0, null, false);
            }
        }
        /// <summary>
        /// Releases the pet hold and suppresses attacks, mouse look and the game menu for 3 more
        /// frames so the click or key that closed the wheel does not also act in the game. Restores
        /// the cursor state saved at opening.
        /// </summary>
        private void ClosePetMenu(bool closeWheel = true) {
            ReleasePetInteractionHold();
            // Max keeps a longer suppression already set. After Escape sets frame+2, this call
            // raises it to frame+3.
            suppressMenuUntilFrame = Mathf.Max(suppressMenuUntilFrame, Time.frameCount + 3);
            menuOpen = false; menuPet = null;
            Cursor.lockState = previousCursorLock; Cursor.visible = previousCursorVisible;
        }
        /// <summary>
        /// Loads each command icon from the embedded resource
        /// "PerfectPetTransit.assets.&lt;name&gt;.png", records its visible bounds and builds a
        /// sprite. A missing or undecodable image is logged or skipped, so that slot draws no icon.
        /// </summary>
        private void LoadCommandIcons() {
            foreach (string name in new[] { "Follow", "Ship", "Rename", "Close", "Saddle", "Feed" })
                try {
                    string resource = "PerfectPetTransit.assets." + name + ".png";
                    using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource)) {
                        if (stream == null) { Logger.LogError("MISSING icon resource: " + resource); continue; }
                        byte[] bytes = new byte[stream.Length]; stream.Read(bytes, 0, bytes.Length);
                        Texture2D texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                        // A failed decode destroys the texture at once, since it is not tracked
                        // for OnDestroy.
                        if (!texture.LoadImage(bytes)) { Destroy(texture); continue; }
                        texture.filterMode = FilterMode.Bilinear; commandTextures.Add(texture);
                        // Bounds are computed once at load, so OnGUI does no per-frame pixel scan.
                        commandVisibleBounds[name] = VisibleCommandBounds(texture);
                        commandIcons[name] = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f), 100f);
                        Logger.LogInfo("Stone icon loaded: " + name + " (" + texture.width + "x" + texture.height + ")");
                    }
                } catch (Exception exception) { Logger.LogWarning("Icon " + name + ": " + exception.Message); }
        }
        /// <summary>
        /// Name shown in the wheel centre, tried in order: Tameable.GetText (its custom name),
        /// Character.m_name localized through the game's Localization, GetHoverName localized the
        /// same way, the raw key, and finally the prefab name. Any exception yields the prefab
        /// name.
        /// </summary>
        private static string GetLocalizedPetName(Character pet) {
            if (!pet) return string.Empty;
            try {
                Tameable tameable = pet.GetComponent<Tameable>();
                if (tameable) {
                    MethodInfo getText = AccessTools.Method(tameable.GetType(), "GetText", Type.EmptyTypes);
                    if (getText != null && getText.Invoke(tameable, null) is string tameName && !string.IsNullOrWhiteSpace(tameName)) return tameName;
                }
                string key = null;
                FieldInfo nameField = AccessTools.Field(typeof(Character), "m_name");
                if (nameField != null) key = nameField.GetValue(pet) as string;
                if (string.IsNullOrEmpty(key)) {
                    MethodInfo getHoverName = AccessTools.Method(pet.GetType(), "GetHoverName", Type.EmptyTypes);
                    if (getHoverName != null) key = getHoverName.Invoke(pet, null) as string;
                }
                if (!string.IsNullOrEmpty(key)) {
                    Type localization = AccessTools.TypeByName("Localization");
                    if (localization != null) {
                        FieldInfo instanceField = localization.GetField("instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                        PropertyInfo instanceProperty = localization.GetProperty("instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                        object instance = instanceField != null ? instanceField.GetValue(null) : instanceProperty != null ? instanceProperty.GetValue(null, null) : null;
                        MethodInfo localize = AccessTools.Method(localization, "Localize", new[] { typeof(string) });
                        if (instance != null && localize != null && localize.Invoke(instance, new object[] { key }) is string localized && !string.IsNullOrEmpty(localized)) return localized;
                    }
                }
                // When localization fails, the unlocalized key is shown; the prefab name is used
                // only if no key was found.
                return string.IsNullOrEmpty(key) ? PrefabName(pet.gameObject) : key;
            } catch { return PrefabName(pet.gameObject); }
        }
        /// <summary>
        /// Builds the status text: hunger from the first of Tameable or MonsterAI with a bool
        /// IsHungry(); "Tamed" when neither has one; plus a second line when Procreation reports
        /// pregnancy. A hungry pregnant pet in English reads "Hungry\nPregnant".
        /// </summary>
        private static string GetPetStatus(Character pet) {
            if (!pet) return "";
            bool hungry = false, known = false;
            try {
                // Tameable is tried first, so its answer wins when both components have IsHungry.
                foreach (object candidate in new object[] { pet.GetComponent<Tameable>(), pet.GetComponent<MonsterAI>() }) {
                    if (candidate == null) continue;
                    MethodInfo isHungry = candidate.GetType().GetMethod("IsHungry", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                    if (isHungry == null || isHungry.ReturnType != typeof(bool)) continue;
                    hungry = (bool)isHungry.Invoke(candidate, null); known = true; break;
                }
            } catch { }
            bool pregnant = false;
            try {
                Procreation procreation = pet.GetComponent<Procreation>();
                if (procreation) {
                    MethodInfo isPregnant = procreation.GetType().GetMethod("IsPregnant", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                    if (isPregnant != null && isPregnant.ReturnType == typeof(bool)) pregnant = (bool)isPregnant.Invoke(procreation, null);
                }
            } catch { }
            // OnGUI splits the pregnancy line back off by matching this exact suffix, so both
            // sides must use the same Tr key.
            string status = known ? (hungry ? Tr("Голоден") : Tr("Сыт")) : Tr("Приручен");
            return pregnant ? status + "\n" + Tr("Беременность") : status;
        }
        /// <summary>
        /// Prefers a loaded font named exactly "norse", "norsebold" or "norse-bold"; otherwise the
        /// last font containing "norse"; otherwise null, handled by OnGUI.
        /// </summary>
        private static Font FindWheelFont() {
            Font fallback = null;
            foreach (Font font in Resources.FindObjectsOfTypeAll<Font>()) if (font) {
                    string name = font.name.ToLowerInvariant(); if (name == "norse" || name == "norsebold" || name == "norse-bold") return font;
                    if (name.Contains("norse")) fallback = font;
                }
            return fallback;
        }
        /// <summary>
        /// Names are lowercased and stripped of spaces, dashes and underscores before matching, so
        /// "Averia Serif Bold" and "averia_bold" both qualify; a bold variant wins over any plain
        /// one.
        /// </summary>
        private static Font FindActionFont() {
            Font fallback = null;
            foreach (Font font in Resources.FindObjectsOfTypeAll<Font>()) if (font) {
                    string name = font.name.ToLowerInvariant().Replace(" ", "").Replace("-", "").Replace("_", "");
                    if (name.Contains("averia") && name.Contains("bold")) return font;
                    if (name.Contains("averia")) fallback = font;
                }
            return fallback;
        }
        /// <summary>
        /// Reset by each OpenPetMenu, so fonts are searched once per opening.
        /// </summary>
        private bool wheelFontsSearched;
        private GUIStyle cachedWheelTextStyle, cachedWheelCenterStyle, cachedWheelStatusStyle, cachedWheelActionStyle;
        private Font wheelGameFont, wheelActionFont;
        /// <summary>
        /// Cached labels, rebuilt at most every 0.2 s so follow, ship and saddle changes appear
        /// without translating every frame.
        /// </summary>
        private string[] wheelLabels;
        private float wheelLabelsRefreshAt;
        private string wheelPetName, wheelPetStatus;
        /// <summary>
        /// GUI-space pointer position with y growing downward. Update moves it from raw mouse axes
        /// while the system cursor is hidden, and both hit-testing and the drawn pointer use it.
        /// </summary>
        private Vector2 wheelCursor;
        private bool wheelCursorInitialized;
        private bool nativeRenameInProgress;
        private bool wheelMouseDown;
        /// <summary>
        /// Cursor state captured at opening and restored by ClosePetMenu.
        /// </summary>
        private CursorLockMode previousCursorLock;
        private bool previousCursorVisible;
        /// <summary>
        /// Draws the wheel on Repaint: sector art, icons, then either the hovered action label or
        /// the pet's icon, name and status in the centre, and a drawn pointer.
        /// </summary>
        private void OnGUI()
        {
            if (!menuOpen || !menuPet) return;
            // Layout events are ignored because the wheel uses only absolute GUI calls.
            if (Event.current.type == EventType.Layout) return;
            Vector2 center = new Vector2(Screen.width * .5f, Screen.height * .5f);
            int selected = SelectedWheelSector(wheelCursor);
            // The hover sound, animation and drawing happen only on Repaint, so they advance once
            // per rendered frame.
            if (Event.current.type != EventType.Repaint) return;
            PlayWheelSectionSound(selected);
            UpdateSectorAnimation(selected);
            DrawRadialSectors(center);
            string[] icons = wheelCount == 6 ? WheelIconsSix : WheelIconsFive;
            // Rebuilt when missing, when the slot count changed, or on the 0.2 s timer;
            // OpenPetMenu zeroes the timer to force a rebuild.
            if (wheelLabels == null || wheelLabels.Length != wheelCount || Time.unscaledTime >= wheelLabelsRefreshAt) {
                wheelLabelsRefreshAt = Time.unscaledTime + .2f;
                wheelLabels = (wheelCount == 6
                    ? new[] { Tr("Следуй за мной"), Tr("Надеть седло"), Tr("Закрыть"), Tr("Переименовать"), Tr("Посадить на корабль"), Tr("Покормить") }
                    : new[] { Tr("Следуй за мной"), Tr("Переименовать"), Tr("Закрыть"), Tr("Посадить на корабль"), Tr("Покормить") });
                ZNetView labelView = menuPet.GetComponent<ZNetView>();
                if (labelView && labelView.IsValid()) { ZDO labelZdo = labelView.GetZDO();
                    // Slot 0 shows the action the click will perform: Stay when the pet already
                    // follows.
                    if (labelZdo.GetBool(FollowKey, false)) wheelLabels[0] = Tr("Стой на месте");
                    // The ship slot, 4 or 3 by wheel size, switches to Disembark while a ship is
                    // recorded in the ZDO.
                    if (!labelZdo.GetZDOID(ShipKey).Equals(ZDOID.None)) wheelLabels[wheelCount == 6 ? 4 : 3] = Tr("Спустить с корабля"); }
                if (wheelCount == 6 && HasNativeSaddle(menuPet.GetComponent<Tameable>())) wheelLabels[1] = Tr("Снять седло");
                wheelPetName = GetLocalizedPetName(menuPet);
                wheelPetStatus = GetPetStatus(menuPet);
            }
            // Styles are cached so OnGUI does not rebuild them every frame.
            if (!wheelFontsSearched) {
                wheelFontsSearched = true;
                wheelGameFont = FindWheelFont();
                wheelActionFont = FindActionFont();
                if (!wheelActionFont) wheelActionFont = GUI.skin != null ? GUI.skin.font : null;
                if (!wheelGameFont) wheelGameFont = wheelActionFont;
            }
            // Styles must be built inside OnGUI, where GUI.skin is available; OpenPetMenu nulls
            // them so each opening rebuilds them with the fonts found.
            if (cachedWheelTextStyle == null) {
                cachedWheelTextStyle =
                    new GUIStyle(GUI.skin.label);
                cachedWheelTextStyle.alignment = TextAnchor.MiddleCenter;
                cachedWheelTextStyle.font = wheelActionFont ? wheelActionFont : wheelGameFont;
                cachedWheelTextStyle.fontSize = 18;
                cachedWheelTextStyle.fontStyle = FontStyle.Bold;
                cachedWheelTextStyle.wordWrap = true;
                cachedWheelTextStyle.normal.textColor = new Color(.97f, .94f, .88f);
                // The centre, status and action styles are copies of the base style, each changing
                // only font, size, colour or wrapping.
                cachedWheelCenterStyle = new GUIStyle(cachedWheelTextStyle);
                if (wheelGameFont) cachedWheelCenterStyle.font = wheelGameFont;
                cachedWheelCenterStyle.fontSize = 27;
                cachedWheelCenterStyle.normal.textColor = new Color(1f, .88f, .66f);
                cachedWheelStatusStyle = new GUIStyle(cachedWheelCenterStyle);
                cachedWheelStatusStyle.font = wheelActionFont; cachedWheelStatusStyle.fontSize = 20;
                cachedWheelStatusStyle.wordWrap = false;
                cachedWheelStatusStyle.normal.textColor = new Color(.46f, .93f, .54f);
                cachedWheelActionStyle = new GUIStyle(cachedWheelCenterStyle);
                cachedWheelActionStyle.font = wheelActionFont; cachedWheelActionStyle.fontSize = 22;
                cachedWheelActionStyle.wordWrap = true;
                cachedWheelActionStyle.clipping = TextClipping.Clip;
            }
            // Icons are placed clockwise from the top: x uses sin and y uses −cos because GUI y
            // grows downward. For 5 slots, sector 1 at 72° sits at about (0.951 r, −0.309 r) from
            // the centre.
            for (int sector = 0; sector < wheelCount; sector++) {
                float angle = sector * 2 * Mathf.PI / wheelCount;
                Vector2 origin = center + new Vector2(Mathf.Sin(angle) * CommandIconRadius(wheelCount),
                    -Mathf.Cos(angle) * CommandIconRadius(wheelCount));
                // The same scale and push as DrawRadialSectors, so a hovered icon moves with its
                // enlarged sector.
                float amount = 1f + .035f * SectorAmount(sector);
                origin = center + (origin - center) * amount + SectorDirection(sector) * (3f * SectorAmount(sector)); Sprite icon;
                if (commandIcons.TryGetValue(icons[sector], out icon) && icon && icon.texture) {
                    Rect bounds = commandVisibleBounds[icons[sector]];
                    // Icon size grows with the hover scale, up to 124.8 × 1.035 ≈ 129 px.
                    GUI.DrawTexture(CenteredCommandRect(origin, 124.8f * amount, icon.texture.width, icon.texture.height, bounds), icon.texture, ScaleMode.StretchToFill, true);
                }
            }
            // The centre shows the hovered action's label; with nothing hovered it shows the pet.
            if (selected >= 0 && selected < wheelLabels.Length) {
                GUI.Label(new Rect(center.x - 116, center.y - 66, 232, 132), wheelLabels[selected], cachedWheelActionStyle);
            } else {
                Sprite petIcon;
                if (petIcons.TryGetValue(PrefabName(menuPet.gameObject), out petIcon) && petIcon && petIcon.texture)
                    GUI.DrawTexture(new Rect(center.x - .5f * 112.7f, center.y - 99, 112.7f, 112.7f), petIcon.texture, ScaleMode.ScaleToFit, true);
                GUI.Label(new Rect(center.x - 135, center.y + 15, 270, 46), wheelPetName, cachedWheelCenterStyle);
                string status = wheelPetStatus ?? "";
                // The pregnancy line is split off the status to draw it smaller underneath.
                bool pregnantStatus = status.EndsWith("\n" + Tr("Беременность"), StringComparison.Ordinal);
                if (pregnantStatus) status = status.Substring(0, status.Length - ("\n" + Tr("Беременность")).Length);
                GUI.Label(new Rect(center.x - 135, center.y + 48, 270, 32), status, cachedWheelStatusStyle);
                if (pregnantStatus) {
                    // A fresh style per repaint, derived from the status style with a 14 px size.
                    GUIStyle pregnancyStyle =
                        new GUIStyle(cachedWheelStatusStyle);
                    pregnancyStyle.fontSize = 14; pregnancyStyle.wordWrap = false;
                    GUI.Label(new Rect(center.x - 135, center.y + 74, 270, 25), Tr("Беременность"), pregnancyStyle);
                }
            }
            // The system cursor is hidden while the wheel is open, so draw a
            // pointer image at the tracked GUI-space position.
            if (!wheelPointerTexture) CreateWheelPointer();
            // The pointer is drawn with its top-left corner at the tracked position, so the tip of
            // a standard arrow image marks the hit point.
            if (wheelPointerTexture) GUI.DrawTexture(new Rect(wheelCursor.x, wheelCursor.y, 28, 36), wheelPointerTexture, ScaleMode.StretchToFill, true);
        }
        private Texture2D wheelPointerTexture;
        /// <summary>
        /// Uses a loaded texture between 12 and 128 px named "cursor", "mousecursor" or
        /// "cursor_default"; otherwise the embedded fallback image. When neither yields a texture
        /// the field stays null, and OnGUI calls this again on its next repaint.
        /// </summary>
        private void CreateWheelPointer() {
            foreach (Texture2D texture in Resources.FindObjectsOfTypeAll<Texture2D>()) if (texture && texture.width >= 12 && texture.height >= 12 && texture.width <= 128 && texture.height <= 128) {
                    string name = texture.name.ToLowerInvariant(); if (name == "cursor" || name == "mousecursor" || name == "cursor_default") { wheelPointerTexture = texture; return; }
                }
            // Fallback for environments where no native cursor asset is valid.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("PerfectPetTransit.assets.CursorFallback.png")) {
                if (stream == null) return; byte[] bytes = new byte[stream.Length]; stream.Read(bytes, 0, bytes.Length);
                Texture2D texture = new Texture2D(2, 2, TextureFormat.RGBA32, false); if (texture.LoadImage(bytes)) { texture.filterMode = FilterMode.Bilinear; wheelPointerTexture = texture; }
            }
        }
        /// <summary>
        /// Waits one frame so the text input opens after the click that closed the wheel has been
        /// processed.
        /// </summary>
        private IEnumerator OpenNativeRenameNextFrame(Character animal) {
            yield return null; if (animal) OpenNativeRename(animal);
        }
        /// <summary>
        /// Opens the game's text input with the Tameable as receiver, the "$hud_rename" topic and a
        /// limit argument of 20. Missing pieces throw into the single catch, which logs and shows a
        /// message.
        /// </summary>
        private void OpenNativeRename(Character animal) {
            if (!animal || !Player.m_localPlayer) return;
            try {
                Tameable tameable = animal.GetComponent<Tameable>();
                TextInput input = TextInput.instance;
                if (!tameable || !input) throw new InvalidOperationException("Vanilla tameable or TextInput is unavailable");
                TextReceiver receiver = tameable as TextReceiver;
                if (receiver == null) throw new InvalidOperationException("Tameable does not implement TextReceiver in this game version");
                input.RequestText(receiver, "$hud_rename", 20);
                Logger.LogInfo("Vanilla pet rename requested: " + animal.name);
            } catch (Exception exception) {
                Logger.LogError("Vanilla pet rename failed: " + exception);
                MessageHud.instance?.ShowMessage(MessageHud.MessageType.Center, Tr("Не удалось открыть стандартное переименование — см. лог"), 0, null, false);
            }
        }
        /// <summary>
        /// Undoes everything the plugin created or changed: the hold, any feed, the sound source,
        /// poses, patches, ship parenting and physics, ignored collisions, ropes, follow proxies,
        /// materials, wheel textures, minimap pins and icons. The feed is cancelled before the
        /// poses are destroyed.
        /// </summary>
        private void OnDestroy()
        {
            ReleasePetInteractionHold();
            CancelHandFeed();
            if (wheelSound) Destroy(wheelSound);
            foreach (HandFeedPose feedPose in PlayerFeedPoses())
                if (feedPose) Destroy(feedPose);
            harmony?.UnpatchSelf();
            // Keys are copied because ReleaseAttachment and RestoreCollisions remove entries from
            // the dictionaries being walked.
            foreach (ZDOID id in new List<ZDOID>(attachments.Keys)) ReleaseAttachment(id);
            foreach (ZDOID id in new List<ZDOID>(ignoredCollisions.Keys)) RestoreCollisions(id);
            foreach (LineRenderer rope in ropes.Values) if (rope) Destroy(rope.gameObject);
            foreach (GameObject destination in followDestinations.Values) if (destination) Destroy(destination);
            followDestinations.Clear();
            if (ropeMaterial) Destroy(ropeMaterial);
            DestroyRadialSectors();
            ClearPetPins();
            foreach (Sprite sprite in petIcons.Values) if (sprite) Destroy(sprite);
            foreach (Texture2D texture in petTextures) if (texture) Destroy(texture);
            foreach (Sprite icon in commandIcons.Values) if (icon) Destroy(icon);
            foreach (Texture2D texture in commandTextures) if (texture) Destroy(texture);
        }
        /// <summary>
        /// Strips Unity's "(Clone)" suffix, so "Boar(Clone)" becomes "Boar"; null yields an empty
        /// string.
        /// </summary>
        private static string PrefabName(GameObject go) => go == null ? string.Empty : go.name.Replace("(Clone)", "").Trim();
        /// <summary>
        /// Both the capacity cost and the support filter: Boar 1, Wolf 2, Asksvin and Moose 3, Lox
        /// 11, and −1 for species the plugin ignores.
        /// </summary>
        private static int Weight(string animal) => animal == "Boar" ? 1 : animal == "Wolf" ? 2 : animal == "Asksvin" ? 3 : animal == "Moose" ? 3 : animal == "Lox" ? 11 : -1;
        /// <summary>
        /// Raft carries only Boar; Karve adds Wolf; VikingShip adds Asksvin and Moose;
        /// VikingShip_Ashlands accepts any supported species. Any other ship allows nothing.
        /// </summary>
        private static bool Allowed(string ship, string animal) => ship == "Raft" ? animal == "Boar" : ship == "Karve" ? animal == "Boar" || animal == "Wolf" :
            ship == "VikingShip" ? animal == "Boar" || animal == "Wolf" || animal == "Asksvin" || animal == "Moose" : ship == "VikingShip_Ashlands" && Weight(animal) > 0;
        /// <summary>
        /// Per-species head limit on each ship, checked with the weight capacity. On VikingShip
        /// with 3 boars aboard (weight 3), a first wolf brings the weight to 5 ≤ 6 and is accepted,
        /// while a second wolf would reach 7 &gt; 6 and is refused.
        /// </summary>
        private static int Limit(string ship, string animal) => ship == "Raft" ? (animal == "Boar" ? 1 : 0) :
            ship == "Karve" ? (animal == "Boar" || animal == "Wolf" ? 1 : 0) :
            ship == "VikingShip" ? (animal == "Boar" ? 3 : animal == "Wolf" ? 2 : animal == "Asksvin" || animal == "Moose" ? 1 : 0) :
            ship == "VikingShip_Ashlands" ? (animal == "Boar" || animal == "Wolf" ? 3 : animal == "Asksvin" || animal == "Moose" ? 2 : animal == "Lox" ? 1 : 0) : 0;
        /// <summary>
        /// While the wheel is open, handles closing, pointer movement, click and number-key
        /// selection, and skips everything else. Otherwise opens the wheel on Shift+E and runs the
        /// tether and follow scans every 0.1 s.
        /// </summary>
        private void Update()
        {
            // Nothing runs until a local player and the network scene exist.
            if (!Player.m_localPlayer || !ZNetScene.instance) return;
            if (menuOpen) {
                // The wheel closes when its pet dies, is gone, loses its tame state, or is more
                // than 5 m from the player.
                if (!menuPet || menuPet.IsDead() || !menuPet.IsTamed() || Vector3.Distance(Player.m_localPlayer.transform.position, menuPet.transform.position) > 5) { ClosePetMenu(); return; }
                // Cursor lock and visibility are reapplied every frame while open, and again in
                // LateUpdate.
                Cursor.lockState = CursorLockMode.Confined; Cursor.visible = false;
                // Escape sets a two-frame suppression before closing; ClosePetMenu then extends it
                // to three frames.
                if (Input.GetKeyDown(KeyCode.Escape)) { suppressMenuUntilFrame = Time.frameCount + 2; ClosePetMenu(); return; }
                // Each raw axis unit moves the pointer 20 px, clamped to the screen. Mouse Y is
                // subtracted because GUI y grows downward.
                wheelCursor.x = Mathf.Clamp(wheelCursor.x + Input.GetAxisRaw("Mouse X") * 20f, 0f, Screen.width);
                wheelCursor.y = Mathf.Clamp(wheelCursor.y - Input.GetAxisRaw("Mouse Y") * 20f, 0f, Screen.height);
                if (Input.GetMouseButtonDown(0)) wheelMouseDown = true;
                // Ignore the release of the click that opened the wheel.
                if (Input.GetMouseButtonUp(0) && Time.frameCount > menuOpenedFrame + 1) {
                    int sector = SelectedWheelSector(wheelCursor);
                    // Releasing outside the ring selects nothing and leaves the wheel open.
                    if (sector >= 0) ExecutePetCommand(sector);
                    wheelMouseDown = false;
                    return;
                }
                // Respect the wheel size: six-count models carry rider saddle
                // removal, five-count keyboard 1-5 remains Follow..Feed.
                if (Input.GetKeyDown(KeyCode.Alpha1)) ExecutePetCommand(0);
                if (Input.GetKeyDown(KeyCode.Alpha2)) ExecutePetCommand(1);
                if (Input.GetKeyDown(KeyCode.Alpha3)) ExecutePetCommand(2);
                if (Input.GetKeyDown(KeyCode.Alpha4)) ExecutePetCommand(3);
                if (Input.GetKeyDown(KeyCode.Alpha5)) ExecutePetCommand(4);
                if (Input.GetKeyDown(KeyCode.Alpha6) && wheelCount == 6) ExecutePetCommand(5);
                return;
            }
            // Shift+E opens the wheel for the pet under the camera, independently of the Interact
            // patch.
            if (Input.GetKeyDown(KeyCode.E) && (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))) {
                OpenPetMenu(); return;
            }
            // Time.time is scaled game time, so the 0.1 s scan cadence follows the game clock.
            if (Time.time < scanAt) return; scanAt = Time.time + 0.1f;
            UpdateTethers(); UpdateFollowPets();
        }
        /// <summary>
        /// Pet the wheel acts on; null whenever the wheel is closed.
        /// </summary>
        private Character menuPet;
        private bool menuOpen;
        /// <summary>
        /// Frame the wheel opened on, used to ignore the opening click's release.
        /// </summary>
        private int menuOpenedFrame;
        /// <summary>
        /// Through this frame, the patches keep blocking attacks, mouse look and the game menu
        /// after the wheel closes.
        /// </summary>
        private int suppressMenuUntilFrame;
        /// <summary>
        /// Opens the wheel for the pet under the camera, but only for supported tamed species.
        /// </summary>
        private void OpenPetMenu() {
            Player player = Player.m_localPlayer; Camera camera = Camera.main;
            if (!player || !camera) return;
            Character pet = FindTargetPet(player, camera);
            if (!pet || !pet.IsTamed() || Weight(PrefabName(pet.gameObject)) < 0) return;
            OpenPetMenu(pet);
        }
        /// <summary>
        /// Refuses while a wheel is open or a feed is running. Starts the hold, readies the sound,
        /// clears hover progress, saves the cursor, and picks six slots for rideable species. It
        /// also clears cached labels, fonts and styles so they rebuild for this pet and language,
        /// and centres the pointer.
        /// </summary>
        private void OpenPetMenu(Character pet) {
            if (!pet || menuOpen || handFeeding) return;
            menuPet = pet; menuOpen = true; menuOpenedFrame = Time.frameCount;
            BeginPetInteractionHold(pet);
            PrepareWheelSound();
            Array.Clear(sectorHover, 0, sectorHover.Length);
            previousCursorLock = Cursor.lockState; previousCursorVisible = Cursor.visible;
            wheelCount = IsRideable(pet) ? 6 : 5;
            wheelLabelsRefreshAt = 0f;
            wheelFontsSearched = false;
            cachedWheelTextStyle = cachedWheelCenterStyle = cachedWheelStatusStyle = cachedWheelActionStyle = null;
            wheelMouseDown = false;
            wheelCursor = new Vector2(Screen.width * .5f, Screen.height * .5f); wheelCursorInitialized = true;
            Cursor.lockState = CursorLockMode.Confined; Cursor.visible = false;
            Logger.LogInfo("Opened pet wheel for " + PrefabName(pet.gameObject) + ", actions=" + wheelCount);
        }
        /// <summary>
        /// The species given the six-slot wheel with a saddle action.
        /// </summary>
        private static bool IsRideable(Character pet) {
            if (!pet) return false; string name = PrefabName(pet.gameObject);
            return name == "Lox" || name == "Asksvin" || name == "Moose";
        }
        /// <summary>
        /// Atan2(x, up) gives the clockwise angle from straight up; adding half a sector centres
        /// sector 0 on the top. With 5 slots, a point due right is at 90°, (90 + 36) / 72 = 1.75,
        /// giving sector 1; a point at 350° gives (350 + 36) / 72 = 5.36, so 5 % 5 = 0.
        /// </summary>
        private static int RadialSector(float x, float up, int count) { return Mathf.FloorToInt((Mathf.Repeat(Mathf.Atan2(x, up) * Mathf.Rad2Deg, 360f) + 180f / count) / (360f / count)) % count; }
        /// <summary>
        /// Hover progress from 0 to 1 for each slot; six entries cover both wheel sizes.
        /// </summary>
        private float[] sectorHover = new float[6];
        /// <summary>
        /// Frame number of the last animation step, so repeated Repaint events in one frame do not
        /// advance it twice.
        /// </summary>
        private int radialAnimationFrame = -1;
        /// <summary>
        /// Decides when a hover change plays a sound; reset on every opening.
        /// </summary>
        private readonly HoverSoundGate wheelSoundGate = new HoverSoundGate();
        /// <summary>
        /// Index 0 holds the five-slot art and index 1 the six-slot art; a slot stays null if its
        /// build failed.
        /// </summary>
        private readonly SectorArt[][] radialArt = new SectorArt[2][];
        private Texture2D centerDisc;
        /// <summary>
        /// Eased hover amount, used for both the drawn growth and the matching hit-test.
        /// </summary>
        private float SectorAmount(int sector) { return Mathf.SmoothStep(0f, 1f, sectorHover[sector]); }
        /// <summary>
        /// Unit vector from the centre toward a sector's middle in GUI space; sector 0 gives (0,
        /// −1), straight up on screen.
        /// </summary>
        private Vector2 SectorDirection(int sector) { float angle = sector * 2f * Mathf.PI / wheelCount; return new Vector2(Mathf.Sin(angle), -Mathf.Cos(angle)); }
        /// <summary>
        /// Builds a clamped, bilinear texture; Apply(false, true) uploads it and marks it no longer
        /// readable, dropping the CPU-side copy.
        /// </summary>
        private static Texture2D RadialTexture(int width, int height, Color[] pixels) { Texture2D result = new Texture2D(width, height, TextureFormat.RGBA32, false); result.filterMode = FilterMode.Bilinear; result.wrapMode = TextureWrapMode.Clamp; result.SetPixels(pixels); result.Apply(false, true); return result; }
        /// <summary>
        /// Mean of the RGB channels scaled by alpha, so transparent pixels count as dark.
        /// </summary>
        private static float ArtLuma(Color c) { return (c.r + c.g + c.b) * c.a / 3f; }
        /// <summary>
        /// Finds the seam angle in the artwork near an expected angle. It tries 41 candidates 0.1°
        /// apart (±2°) and scores each as its own brightness minus a quarter of the brightness 0.9°
        /// to either side, keeping the lowest score: a dark line between brighter neighbours. Side
        /// −1 mirrors the search to the left. From an expected 32.7°, candidates run from 30.7° to
        /// 34.7°; the result is returned in radians.
        /// </summary>
        private static float FindArtSeam(Texture2D source, float cx, float cy, float rx, float ry, float radius, float expected, float side) {
            float best = expected, bestScore = float.MaxValue;
            for (int sample = -20; sample <= 20; sample++) {
                float candidate = expected + sample * .1f; float score = 0f;
                for (int offset = -1; offset <= 1; offset++) {
                    float rotation = (candidate + offset * .9f) * side * Mathf.PI / 180f;
                    // Samples an ellipse around the given centre; y is flipped because the centre
                    // is given in image rows from the top while UVs count from the bottom.
                    Color pixel = source.GetPixelBilinear((cx + Mathf.Sin(rotation) * rx * radius) / source.width, 1f - (cy - Mathf.Cos(rotation) * ry * radius) / source.height);
                    score += ArtLuma(pixel) * (offset == 0 ? 1f : -.25f);
                }
                if (score < bestScore) { bestScore = score; best = candidate; }
            }
            return best * Mathf.PI / 180f;
        }
        /// <summary>
        /// Builds both wheel sizes from the same embedded artwork. Each 760×760 canvas pixel in the
        /// 145–374 px ring is mapped back onto the artwork, with its angle warped so the artwork's
        /// seams land on the sector edges. Each sector is then cut into its own bounding texture
        /// with a normal and a lightened copy. A failure is logged, and that wheel size draws no
        /// sector art.
        /// </summary>
        private void LoadRadialSectors() {
            // The embedded disc artwork is cut into five- and six-way sectors;
            // each sector also gets a lightened copy used for hover highlight.
            for (int count = 5; count <= 6; count++) {
                Texture2D source = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                try {
                    using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("PerfectPetTransit.assets.WheelArtPlain6.png")) {
                        if (stream == null) throw new InvalidOperationException("Missing radial artwork");
                        byte[] bytes = new byte[stream.Length];
                        // Loops until the buffer is full; a read returning zero throws
                        // EndOfStreamException instead of leaving the image truncated.
                        for (int offset = 0, read; offset < bytes.Length; offset += read) read = stream.Read(bytes, offset, bytes.Length - offset) is int chunk && chunk > 0 ? chunk : throw new EndOfStreamException();
                        if (!source.LoadImage(bytes)) throw new InvalidDataException();
                    }
                    // Canvas of 760×760 px centred at (380, 380), covering the 374 px outer
                    // radius.
                    Color[] artPixels = new Color[760 * 760];
                    // Fixed ellipse centre and radii of the source image in pixels, the inner
                    // radius ratio, and the starting seam angle in degrees for FindArtSeam.
                    float centerX = 626, centerY = 621, radiusX = 573, radiusY = 576; float inner = .365f, expected = 32.7f;
                    float[] leftSeam = new float[375], rightSeam = new float[375];
                    // Seams are found for every integer canvas radius in the ring, left and right
                    // separately; the arrays are sized 375 so they can be indexed by radius
                    // directly.
                    for (int rowRadius = 145; rowRadius <= 374; rowRadius++) {
                        // Canvas radius maps linearly to an ellipse fraction, clamped to
                        // 0.46–0.95: radius 145 gives 0.365, clamped to 0.46, and radius 374 gives
                        // 1.0, clamped to 0.95.
                        float radius = Mathf.Clamp(Mathf.Lerp(inner, 1f, (rowRadius - 145f) / 229f), .46f, .95f);
                        leftSeam[rowRadius] = FindArtSeam(source, centerX, centerY, radiusX, radiusY, radius, expected, -1);
                        rightSeam[rowRadius] = FindArtSeam(source, centerX, centerY, radiusX, radiusY, radius, expected, 1);
                    }
                    for (int y = 0; y < 760; y++) for (int x = 0; x < 760; x++) {
                        // SetPixels rows run bottom-up, so py is positive upward, and Atan2(px,
                        // py) is the clockwise angle from the top.
                        float px = x + .5f - 380f, py = y + .5f - 380f, radius = Mathf.Sqrt(px * px + py * py), segment = 2f * Mathf.PI / count;
                        // Folds the angle into the range of ±half a sector around the nearest
                        // sector centre, so every sector is built from the same local coordinates.
                        float angle = Mathf.Repeat(Mathf.Atan2(px, py) + segment * .5f, segment) - segment * .5f;
                        // Distance to the nearest edge: the perpendicular distance to the sector
                        // side less a 1.5 px gap, or the distance to the inner or outer radius.
                        // With 5 slots, a pixel at radius 200 on a sector centre gives min(200·sin
                        // 36° − 1.5 ≈ 116.1, 55, 174) = 55.
                        float edge = Mathf.Min(radius * Mathf.Sin(segment * .5f - Mathf.Abs(angle)) - 1.5f, radius - 145f, 374f - radius);
                        // Pixels more than half a pixel outside the sector stay transparent.
                        if (edge < -.5f) continue;
                        float t = Mathf.Clamp01((radius - 145f) / 229f), worldRadius = Mathf.Lerp(inner, 1f, t), rotation;
                        int row = (int)Mathf.Clamp(radius, 145f, 374f); float seam = 0f, weight = 0f;
                        // Averages the seams of seven neighbouring rows, ±3 and clamped to the
                        // ring, to smooth row-to-row jitter in the detected seam.
                        for (int sample = -3; sample <= 3; sample++) { int sourceRow = Math.Max(145, Math.Min(374, row + sample)); seam += angle < 0 ? leftSeam[sourceRow] : rightSeam[sourceRow]; weight++; }
                        // Maps the canvas angle linearly onto the artwork: a sector edge at ±half
                        // a sector maps to ±seam. Every sector therefore samples the same wedge
                        // centred on the top of the artwork, stretched to the current slot width.
                        seam /= weight; rotation = angle / (segment * .5f) * seam;
                        Color pixel = source.GetPixelBilinear((centerX + Mathf.Sin(rotation) * radiusX * worldRadius) / source.width, 1f - (centerY - Mathf.Cos(rotation) * radiusY * worldRadius) / source.height);
                        // Alpha fades across one pixel at every edge, edge + 0.5 clamped to 0–1,
                        // for antialiased borders.
                        pixel.a *= Mathf.Clamp01(edge + .5f); artPixels[y * 760 + x] = pixel;
                    }
                    SectorArt[] sectors = new SectorArt[count]; radialArt[count - 5] = sectors;
                    for (int sector = 0; sector < count; sector++) {
                        int left = 760, right = -1, bottom = 760, top = -1;
                        // Bounding box of the visible pixels belonging to this sector, later
                        // padded by one pixel for bilinear filtering.
                        for (int y = 0; y < 760; y++) for (int x = 0; x < 760; x++) if (artPixels[y * 760 + x].a > .001f && RadialSector(x + .5f - 380f, y + .5f - 380f, count) == sector) { left = Math.Min(left, x); right = Math.Max(right, x); bottom = Math.Min(bottom, y); top = Math.Max(top, y); }
                        // A sector with no pixels aborts this wheel size, because an empty texture
                        // could not be positioned.
                        if (right < left) throw new InvalidDataException("Empty radial sector"); left = Math.Max(0, left - 1); right = Math.Min(759, right + 1); bottom = Math.Max(0, bottom - 1); top = Math.Min(759, top + 1);
                        int width = right - left + 1, height = top - bottom + 1; Color[] normalPixels = new Color[width * height], lightPixels = new Color[width * height];
                        // Only pixels whose angle belongs to this sector are copied; the rest stay
                        // the default fully transparent colour.
                        for (int y = bottom; y <= top; y++) for (int x = left; x <= right; x++) if (RadialSector(x + .5f - 380f, y + .5f - 380f, count) == sector) {
                                    Color normal = artPixels[y * 760 + x]; int target = (y - bottom) * width + x - left; normalPixels[target] = normal;
                                    // The hover copy is blended 10.5% toward white with alpha
                                    // kept, and DrawRadialSectors fades it in over the normal art.
                                    lightPixels[target] = new Color(Mathf.Lerp(normal.r, 1f, .105f), Mathf.Lerp(normal.g, 1f, .105f), Mathf.Lerp(normal.b, 1f, .105f), normal.a);
                                }
                        // Bounds are stored relative to the canvas centre in GUI orientation: x is
                        // left − 380, and y is 380 − top − 1, so a sector whose top row is 759
                        // starts 380 px above the centre.
                        sectors[sector] = new SectorArt { Normal = RadialTexture(width, height, normalPixels), Light = RadialTexture(width, height, lightPixels), Bounds = new Rect(left - 380f, 380f - top - 1f, width, height) };
                    }
                } catch (Exception exception) { Logger.LogError("Radial artwork: " + exception); } finally { Destroy(source); }
            }
            // Translucent dark disc drawn beneath the sectors.
            Color[] discPixels = new Color[760 * 760];
            // Translucent black disc at 0.82 alpha whose rim fades out over the last 1.5 px before
            // radius 380.
            for (int y = 0; y < 760; y++) for (int x = 0; x < 760; x++) { float radius = new Vector2(x + .5f - 380f, y + .5f - 380f).magnitude; discPixels[y * 760 + x] = new Color(0, 0, 0, .82f * Mathf.Clamp01((380f - radius) / 1.5f)); }
            centerDisc = RadialTexture(760, 760, discPixels);
        }
        /// <summary>
        /// Moves each slot's hover value toward 1 when selected and 0 otherwise, a full sweep
        /// taking 0.14 s; a second call in the same frame is ignored.
        /// </summary>
        private void UpdateSectorAnimation(int selected) {
            if (radialAnimationFrame == Time.frameCount) return; radialAnimationFrame = Time.frameCount;
            // At a 0.016 s frame time, each step is about 0.114, so a slot reaches full hover in
            // about 9 frames.
            for (int sector = 0; sector < 6; sector++) sectorHover[sector] = Mathf.MoveTowards(sectorHover[sector], selected == sector ? 1f : 0f, Time.unscaledDeltaTime / .14f);
        }
        /// <summary>
        /// Draws the backing disc, then the sector art in two passes so highlighted sectors are
        /// painted over their neighbours.
        /// </summary>
        private void DrawRadialSectors(Vector2 center) {
            GUI.DrawTexture(new Rect(center.x - 380f, center.y - 380f, 760, 760), centerDisc);
            // With no art for this wheel size, only the disc is drawn.
            SectorArt[] sectors = radialArt[wheelCount - 5]; if (sectors == null) return;
            Color baseColor = GUI.color;
            // Draw non-selected trapezoids first; the enlarged selected artwork
            // then renders over neighbouring gaps without changing their shape.
            for (int pass = 0; pass < 2; pass++)
                for (int sector = 0; sector < wheelCount; sector++) {
                    // Pass 0 draws sectors under 0.01 hover and pass 1 draws the rest, mirroring
                    // the order SelectedWheelSector tests them in.
                    float amount = SectorAmount(sector); if ((amount > .01f) != (pass == 1)) continue;
                    float scale = 1f + .035f * amount; Rect source = sectors[sector].Bounds;
                    // Scales the sector's stored offset and size about the centre by up to 3.5%
                    // and pushes it up to 3 px outward along its direction.
                    Vector2 direction = SectorDirection(sector) * (3f * amount); Rect destination = new Rect(center.x + source.x * scale + direction.x, center.y + source.y * scale + direction.y, source.width * scale, source.height * scale);
                    GUI.color = baseColor; GUI.DrawTexture(destination, sectors[sector].Normal);
                    // The lightened copy is drawn over the normal one with alpha multiplied by the
                    // hover amount, and GUI.color is restored afterwards.
                    if (amount > 0f) { GUI.color = new Color(baseColor.r, baseColor.g, baseColor.b, baseColor.a * amount); GUI.DrawTexture(destination, sectors[sector].Light); }
                }
            GUI.color = baseColor;
        }
        /// <summary>
        /// Frees every sector texture of both wheel sizes and the disc.
        /// </summary>
        private void DestroyRadialSectors() { foreach (SectorArt[] group in radialArt) if (group != null) foreach (SectorArt sector in group) if (sector != null) { Destroy(sector.Normal); Destroy(sector.Light); } if (centerDisc) Destroy(centerDisc); }
        private AudioSource wheelSound; private AudioClip wheelSoundClip;
        /// <summary>
        /// Each opening resets the sound gate. The clip is resolved once: from the highest-scoring
        /// loaded ButtonSfx prefab, the first clip of its ZSFX components, otherwise the prefab's
        /// AudioSource clip. A 2D AudioSource is then added at 30% of the derived volume and routed
        /// to the prefab's mixer group or the GUI mixer.
        /// </summary>
        private void PrepareWheelSound() {
            wheelSoundGate.Reset();
            if (wheelSoundClip) return;
            // Borrow the clip of a native ButtonSfx prefab, preferring
            // save/compendium/menu buttons.
            ButtonSfx button = null; int best = -1;
            foreach (ButtonSfx candidate in Resources.FindObjectsOfTypeAll<ButtonSfx>()) if (candidate && candidate.m_sfxPrefab) {
                    // The path is built leaf first and then upward through the parents, e.g.
                    // "button/save/panel", and matched in lowercase.
                    string path = candidate.name; for (Transform parent = candidate.transform.parent; parent; parent = parent.parent) path += "/" + parent.name; path = path.ToLowerInvariant();
                    // Save buttons score 100, compendium 90, inventory or menu 50, anything else
                    // 1; ties keep the first found because the comparison is strict.
                    int score = path.Contains("save") ? 100 : path.Contains("compendium") ? 90 : path.Contains("inventory") || path.Contains("menu") ? 50 : 1;
                    if (score > best) { best = score; button = candidate; }
                }
            if (!button) { Logger.LogWarning("Wheel sound: no native ButtonSfx prefab loaded"); return; }
            GameObject prefab = button.m_sfxPrefab; AudioSource source = prefab.GetComponentInChildren<AudioSource>(true);
            float volume = source ? source.volume : 1f;
            foreach (ZSFX native in prefab.GetComponentsInChildren<ZSFX>(true)) if (native.m_audioClips != null) {
                    // Volume is the source volume times the mid-point of the ZSFX's min and max
                    // volume.
                    foreach (AudioClip clip in native.m_audioClips) if (clip) { wheelSoundClip = clip; volume *= (native.m_minVol + native.m_maxVol) * .5f; break; }
                    if (wheelSoundClip) break;
                }
            if (!wheelSoundClip && source) wheelSoundClip = source.clip;
            if (!wheelSoundClip) { Logger.LogWarning("Wheel sound: native button clip missing"); return; }
            // The source plays non-spatial one-shots at pitch 0.94. Because the method returns
            // early once a clip exists, the AudioSource is added only once.
            wheelSound = gameObject.AddComponent<AudioSource>(); wheelSound.playOnAwake = false; wheelSound.loop = false; wheelSound.spatialBlend = 0f; wheelSound.dopplerLevel = 0f; wheelSound.reverbZoneMix = 0f; wheelSound.pitch = .94f;
            wheelSound.volume = Mathf.Clamp01(volume) * .30f;
            if (source && source.outputAudioMixerGroup) wheelSound.outputAudioMixerGroup = source.outputAudioMixerGroup;
            else if (AudioMan.instance) wheelSound.outputAudioMixerGroup = AudioMan.instance.m_guiMixer;
            Logger.LogInfo("Wheel UI sound: " + prefab.name + " / " + wheelSoundClip.name + "; volume=30% of native");
        }
        /// <summary>
        /// Plays a one-shot only when the gate accepts the current selection at this time.
        /// </summary>
        private void PlayWheelSectionSound(int selected) { if (!wheelSoundGate.Enter(selected, Time.unscaledTime)) return; if (wheelSound && wheelSoundClip) wheelSound.PlayOneShot(wheelSoundClip); }
        /// <summary>
        /// Per-sector textures and their GUI-space offset from the wheel centre.
        /// </summary>
        private sealed class SectorArt { public Texture2D Normal, Light; public Rect Bounds; }
        /// <summary>
        /// Zeroes the local player's mouse-look delta while the wheel is open and during the
        /// suppression frames, so moving the wheel pointer does not turn the camera.
        /// </summary>
        [HarmonyPatch(typeof(Player), "SetMouseLook", new Type[] { typeof(Vector2) })]
        private static class BlockWheelMouseLookPatch
        {
            private static void Prefix(Player __instance, ref Vector2 __0)
            {
                if (Instance != null && __instance == Player.m_localPlayer && (Instance.menuOpen || Time.frameCount <= Instance.suppressMenuUntilFrame)) __0 = Vector2.zero;
            }
        }
        /// <summary>
        /// Blocks the local player's bool-returning StartAttack while the wheel is open, a feed
        /// runs or suppression lasts, reporting false as if no attack started.
        /// </summary>
        [HarmonyPatch]
        private static class BlockWheelAttackPatch
        {
            /// <summary>
            /// Picks the first Humanoid method named StartAttack that returns bool.
            /// </summary>
            private static MethodBase TargetMethod() { foreach (MethodInfo method in typeof(Humanoid).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)) if (method.Name == "StartAttack" && method.ReturnType == typeof(bool)) return method; return null; }
            private static bool Prefix(Humanoid __instance, ref bool __result)
            {
                if (Instance != null && (Instance.menuOpen || Instance.handFeeding || Time.frameCount <= Instance.suppressMenuUntilFrame) && __instance == Player.m_localPlayer) { __result = false; return false; }
                return true;
            }
        }
        /// <summary>
        /// Patches every concrete, non-generic, void Player method whose name contains "Attack",
        /// except StartAttack, which the patch above handles.
        /// </summary>
        [HarmonyPatch]
        private static class BlockPlayerAttackInputPatch
        {
            private static IEnumerable<MethodBase> TargetMethods()
            {
                foreach (MethodInfo method in typeof(Player).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                    if (method.Name.IndexOf("Attack", StringComparison.OrdinalIgnoreCase) >= 0 && method.Name != "StartAttack" && !method.IsAbstract && !method.ContainsGenericParameters && method.ReturnType == typeof(void)) yield return method;
            }
            private static bool Prefix(Player __instance)
            {
                // The original runs for other players, or once the wheel is closed, no feed runs
                // and suppression has ended.
                return Instance == null || __instance != Player.m_localPlayer || (!Instance.menuOpen && !Instance.handFeeding && Time.frameCount > Instance.suppressMenuUntilFrame);
            }
        }
        /// <summary>
        /// Skips the game Menu's Update while the wheel is open and through the suppression frames,
        /// so the Escape that closes the wheel does not also open the game menu.
        /// </summary>
        [HarmonyPatch]
        private static class BlockGameMenuPatch
        {
            private static MethodBase TargetMethod() { Type type = AccessTools.TypeByName("Menu"); return type == null ? null : AccessTools.Method(type, "Update"); }
            private static bool Prefix() { return Instance == null || (!Instance.menuOpen && Time.frameCount > Instance.suppressMenuUntilFrame); }
        }
        /// <summary>
        /// Per-animator cache, keyed by instance id, of its float and bool parameters by name hash,
        /// so ForceIdle never sets a parameter the controller lacks.
        /// </summary>
        private readonly Dictionary<int, Dictionary<int, AnimatorControllerParameterType>> movementParameters = new Dictionary<int, Dictionary<int, AnimatorControllerParameterType>>();
        /// <summary>
        /// Runs after Update each frame: refreshes the interaction hold and remote feeding poses,
        /// reapplies the wheel cursor lock, and for every attached pet forces idle animation and
        /// redraws its rope to current positions.
        /// </summary>
        private void LateUpdate()
        {
            RefreshPetInteractionHold();
            RefreshHandFeedPoses();
            if (menuOpen) { Cursor.lockState = CursorLockMode.Confined; Cursor.visible = false; }
            if (!ZNetScene.instance) return;
            // ForceIdle and DrawRope do not change the attachments dictionary, so iterating it
            // directly here is allowed.
            foreach (KeyValuePair<ZDOID, Attachment> entry in attachments) {
                Rigidbody body = entry.Value.Body; if (!body) continue;
                Character pet = body.GetComponent<Character>();
                if (pet) {
                    ForceIdle(pet); ZNetView view = pet.GetComponent<ZNetView>();
                    if (view && view.IsValid() && entry.Value.Ship) DrawRope(view.GetZDO().m_uid, entry.Value.Ship, pet);
                }
            }
        }
        /// <summary>
        /// Zeroes known movement floats and clears known movement bools, but only those present
        /// with the matching type. A tethered pet then shows idle while its body rides the ship.
        /// </summary>
        private void ForceIdle(Character pet)
        {
            Animator animator = pet.GetComponentInChildren<Animator>(); if (!animator || !animator.isActiveAndEnabled) return;
            int key = animator.GetInstanceID(); Dictionary<int, AnimatorControllerParameterType> values;
            // The parameter list is read once per animator and reused on every later call.
            if (!movementParameters.TryGetValue(key, out values)) {
                values = new Dictionary<int, AnimatorControllerParameterType>();
                foreach (AnimatorControllerParameter parameter in animator.parameters)
                    if (parameter.type == AnimatorControllerParameterType.Float || parameter.type == AnimatorControllerParameterType.Bool) values[parameter.nameHash] = parameter.type;
                movementParameters[key] = values;
            }
            foreach (string name in new[] { "forward_speed", "sideway_speed", "turn_speed", "speed", "move_speed" }) {
                int hash = Animator.StringToHash(name); AnimatorControllerParameterType type;
                if (values.TryGetValue(hash, out type) && type == AnimatorControllerParameterType.Float) animator.SetFloat(hash, 0f);
            }
            foreach (string name in new[] { "moving", "isMoving", "running" }) {
                int hash = Animator.StringToHash(name); AnimatorControllerParameterType type;
                if (values.TryGetValue(hash, out type) && type == AnimatorControllerParameterType.Bool) animator.SetBool(hash, false);
            }
        }
        /// <summary>
        /// Toggles boarding for whichever character the camera targets.
        /// </summary>
        private void ToggleLookingAt() { Player player = Player.m_localPlayer; Camera camera = Camera.main; if (!player || !camera) return; TogglePet(FindTargetPet(player, camera)); }
        /// <summary>
        /// Disembarks a tethered pet onto a landing spot found near its ship, or boards an
        /// untethered pet onto the nearest listed ship within 10 m after checking species, capacity
        /// and a free deck seat. The tether itself is the ShipKey and OffsetKey in the pet's ZDO.
        /// </summary>
        private void TogglePet(Character animal)
        {
            if (!animal) { MessageHud.instance?.ShowMessage(MessageHud.MessageType.Center, Tr("Питомец не найден. Подойдите ближе и наведитесь на животное"), 0, null, false); return; }
            if (!animal.IsTamed()) { MessageHud.instance?.ShowMessage(MessageHud.MessageType.Center, Tr("Животное не приручено"), 0, null, false); return; }
            ZNetView view = animal.GetComponent<ZNetView>(); if (!view || !view.IsValid()) return;
            // The pet's ZDO is written below, so ownership is claimed first.
            if (!view.IsOwner()) view.ClaimOwnership();
            ZDO zdo = view.GetZDO();
            // A recorded ship means the pet is aboard, so this call disembarks it.
            if (!zdo.GetZDOID(ShipKey).Equals(ZDOID.None)) {
                Vector3 landing; if (!TryFindLanding(animal, out landing)) { MessageHud.instance?.ShowMessage(MessageHud.MessageType.Center, Tr("Нет безопасного берега для высадки"), 0, null, false); return; }
                // The ship key is cleared first so the next UpdateTethers does not re-attach the
                // pet. The parent is released before the move so the landing position applies in
                // world space.
                zdo.Set(ShipKey, ZDOID.None); ReleaseAttachment(zdo.m_uid); RestoreCollisions(zdo.m_uid); animal.transform.position = landing;
                // Velocities are zeroed only on non-kinematic bodies.
                Rigidbody body = animal.GetComponent<Rigidbody>(); if (body && !body.isKinematic) { body.velocity = Vector3.zero; body.angularVelocity = Vector3.zero; }
                MessageHud.instance?.ShowMessage(MessageHud.MessageType.Center, Tr("Питомец высажен на берег"), 0, null, false); return;
            }
            // FindShip only returns ships listed in Capacities and within 10 m.
            string species = PrefabName(animal.gameObject); Ship ship = FindShip(animal.transform.position);
            if (!ship) { MessageHud.instance?.ShowMessage(MessageHud.MessageType.Center, Tr("Рядом нет подходящего корабля"), 0, null, false); return; }
            string shipName = PrefabName(ship.gameObject);
            if (!Allowed(shipName, species)) { MessageHud.instance?.ShowMessage(MessageHud.MessageType.Center, Tr("Это животное нельзя перевозить на данном корабле"), 0, null, false); return; }
            ZNetView shipView = ship.GetComponent<ZNetView>(); if (!shipView || !shipView.IsValid()) return;
            // Sums the weight and same-species count of every other character tethered to this
            // ship, excluding the pet being boarded.
            ZDOID boardId = shipView.GetZDO().m_uid; int weight = 0, speciesCount = 0;
            foreach (Character passenger in Character.GetAllCharacters()) {
                ZNetView passengerView = passenger.GetComponent<ZNetView>(); if (!passengerView || !passengerView.IsValid() || passengerView == view || !passengerView.GetZDO().GetZDOID(ShipKey).Equals(boardId)) continue;
                // Max(0, …) makes unsupported species aboard add no weight.
                string other = PrefabName(passenger.gameObject); weight += Math.Max(0, Weight(other)); if (other == species) speciesCount++;
            }
            // Both the per-species limit and the total weight must fit. A Lox (11) on
            // VikingShip_Ashlands with a boar already aboard reaches 12 > 11 and is refused.
            if (speciesCount >= Limit(shipName, species) || weight + Weight(species) > Capacities[shipName]) { MessageHud.instance?.ShowMessage(MessageHud.MessageType.Center, Tr("На корабле недостаточно места"), 0, null, false); return; }
            Vector3 position; if (!FindDeckSpot(ship, animal, boardId, out position)) { MessageHud.instance?.ShowMessage(MessageHud.MessageType.Center, Tr("Не удалось найти место на палубе"), 0, null, false); return; }
            Vector3 local = ship.transform.InverseTransformPoint(position);
            // Follow is switched off and its target cleared before the offset and ship ID are
            // stored, since SetFollow refuses tethered pets.
            zdo.Set(FollowKey, false); ApplyFollow(animal, null); zdo.Set(OffsetKey, local); zdo.Set(ShipKey, boardId);
            // The pet faces the ship's bow at the seat; AttachToShip then sets identity local
            // rotation, which gives the same facing.
            animal.transform.position = position; animal.transform.rotation = Quaternion.LookRotation(ship.transform.forward, ship.transform.up);
            Rigidbody boardedBody = animal.GetComponent<Rigidbody>(); if (boardedBody) { boardedBody.velocity = Vector3.zero; boardedBody.angularVelocity = Vector3.zero; }
            // Ship collisions are ignored before parenting so the seated pet is not pushed by the
            // hull.
            IgnoreShipCollisions(zdo.m_uid, animal, ship); AttachToShip(zdo.m_uid, animal, ship, local); ForceIdle(animal);
            MessageHud.instance?.ShowMessage(MessageHud.MessageType.Center, Tr("Питомец привязан к мачте"), 0, null, false);
        }
        /// <summary>
        /// Picks the character under the camera: the nearest hit of a 9 m ray that ignores
        /// triggers, else the best match in a cone within 7 m and about 29.5° (dot ≥ 0.87), scored
        /// mostly by angle. It does not check the tame state; callers do.
        /// </summary>
        private static Character FindTargetPet(Player player, Camera camera) {
            Vector3 origin = camera.transform.position, forward = camera.transform.forward;
            Character best = null; float bestDistance = float.MaxValue;
            foreach (RaycastHit hit in Physics.RaycastAll(origin, forward, 9f, -1, QueryTriggerInteraction.Ignore)) {
                // GetComponentInParent lets a hit on any child collider count as the character.
                Character candidate = hit.collider.GetComponentInParent<Character>();
                if (candidate && candidate != player && !candidate.IsDead() && hit.distance < bestDistance) { best = candidate; bestDistance = hit.distance; }
            }
            if (best) return best;
            float bestScore = float.MaxValue;
            foreach (Character candidate in Character.GetAllCharacters()) {
                if (!candidate || candidate == player || candidate.IsDead()) continue;
                Vector3 center = candidate.transform.position + Vector3.up * .75f;
                Collider collider = candidate.GetComponentInChildren<Collider>(); if (collider) center = collider.bounds.center;
                Vector3 offset = center - origin; float distance = offset.magnitude;
                if (distance > 7f || distance < .1f) continue;
                float alignment = Vector3.Dot(forward, offset / distance); if (alignment < .87f) continue;
                // Angle dominates distance: alignment 0.95 at 5 m scores 1.2, while 0.99 at 6 m
                // scores 0.44 and wins.
                float score = (1f - alignment) * 20f + distance * .04f;
                if (score < bestScore) { best = candidate; bestScore = score; }
            }
            return best;
        }
        /// <summary>
        /// Seat grids per ship. Lox on VikingShip_Ashlands uses columns close to the centre line
        /// and rows at ±4 and ±5 m; unknown ships get one row at z = 0.
        /// </summary>
        private static DeckLayout LayoutFor(string ship, string animal) => ship == "Raft" ? new DeckLayout(.4f, .85f, 0) :
            ship == "Karve" ? new DeckLayout(.65f, 1.35f, 0, -.85f, .85f) :
            ship == "VikingShip" ? new DeckLayout(1.05f, 1.65f, 0, -1.55f, 1.55f, -2.8f, 2.8f) :
            ship == "VikingShip_Ashlands" ? (animal == "Lox" ? new DeckLayout(.25f, 3.5f, -4, 4, -5, 5) : new DeckLayout(1.55f, 1.9f, 0, -1.8f, 1.8f, -3.3f, 3.3f)) :
            new DeckLayout(.6f, 1.5f, 0);
        /// <summary>
        /// Tries seats row by row, port then starboard, each shifted on a 5×5 grid of 0.3 m steps.
        /// A seat is skipped when it lies inside the species' clearance radius around the ship
        /// origin or within Spacing of a taken seat. A ray from 6 m above is cast down against the
        /// ship's own colliders, and the highest upward-facing hit between −0.75 and 2.75 m in ship
        /// height is used. Without any hit, the first free seat at an estimated deck height is the
        /// result.
        /// </summary>
        private static bool FindDeckSpot(Ship ship, Character pet, ZDOID shipId, out Vector3 position) {
            position = Vector3.zero; Transform transform = ship.transform;
            string shipName = PrefabName(ship.gameObject), petName = PrefabName(pet.gameObject);
            // Raft with a Boar: Side 0.4 and radius 0.65. The first seats (−0.4, 0) and (−0.4,
            // ±0.3) lie within 0.65 of the origin and are skipped; (−0.4, −0.6) at about 0.72 is
            // the first one tried.
            DeckLayout layout = LayoutFor(shipName, petName); float radius = petName == "Lox" ? 3.4f : petName == "Moose" ? 1.6f : .65f;
            var existing = new List<Vector3>();
            foreach (Character passenger in Character.GetAllCharacters()) {
                if (!passenger || passenger == pet) continue;
                ZNetView view = passenger.GetComponent<ZNetView>(); if (!view || !view.IsValid() || !view.GetZDO().GetZDOID(ShipKey).Equals(shipId)) continue;
                // Taken seats come from the other passengers' stored offsets; only their x and z
                // are compared.
                existing.Add(view.GetZDO().GetVec3(OffsetKey, Vector3.zero));
            }
            Collider[] colliders = ship.GetComponentsInChildren<Collider>(true);
            float[] seatShifts = { 0f, -.3f, .3f, -.6f, .6f };
            Vector3 fallback = Vector3.zero; bool fallbackFound = false;
            foreach (float fore in layout.Rows)
                foreach (float side in new[] { -1f, 1f })
                    foreach (float lateralOffset in seatShifts)
                        foreach (float foreOffset in seatShifts) {
                            float localX = side * (layout.Side + lateralOffset), localZ = fore + foreOffset;
                            if (new Vector2(localX, localZ).magnitude < radius) continue;
                            bool free = true;
                            foreach (Vector3 seat in existing) if (Vector2.Distance(new Vector2(localX, localZ), new Vector2(seat.x, seat.z)) < layout.Spacing) { free = false; break; }
                            if (!free) continue;
                            // Estimated deck heights per ship, used for the no-hit fallback.
                            float y = shipName == "Raft" ? .55f : shipName == "Karve" ? .7f : shipName == "VikingShip" ? .8f : 1f;
                            Vector3 candidate = transform.TransformPoint(new Vector3(localX, y, localZ));
                            if (!fallbackFound) { fallback = candidate; fallbackFound = true; }
                            // The ray runs down along the ship's own up axis for 12 m, so heeled
                            // ships are probed perpendicular to the deck.
                            Ray ray = new Ray(transform.TransformPoint(new Vector3(localX, 6f, localZ)), -transform.up);
                            float bestY = float.NegativeInfinity; Vector3 bestPoint = Vector3.zero;
                            foreach (Collider collider in colliders) {
                                RaycastHit hit; if (collider && collider.enabled && !collider.isTrigger && collider.Raycast(ray, out hit, 12f) && Vector3.Dot(hit.normal, transform.up) >= .75f) {
                                    float localHitY = transform.InverseTransformPoint(hit.point).y;
                                    // The highest acceptable surface wins, raised 0.1 m so the pet
                                    // does not start inside the deck.
                                    if (localHitY >= -.75f && localHitY <= 2.75f && localHitY > bestY) { bestY = localHitY; bestPoint = hit.point + transform.up * .1f; }
                                }
                            }
                            if (!float.IsNegativeInfinity(bestY)) { position = bestPoint; return true; }
                        }
            // Some hull meshes return no collider hit; fall back to the first
            // free seat at estimated deck height.
            if (fallbackFound) { position = fallback; return true; }
            return false;
        }
        /// <summary>
        /// Collider pairs ignored for each tethered pet, keyed by pet ZDOID, so RestoreCollisions
        /// can re-enable exactly those pairs.
        /// </summary>
        private readonly Dictionary<ZDOID, List<ColliderPair>> ignoredCollisions = new Dictionary<ZDOID, List<ColliderPair>>();
        /// <summary>
        /// Disables collision between every non-trigger collider of the pet and of the ship, once
        /// per pet; later calls return early while an entry exists.
        /// </summary>
        private void IgnoreShipCollisions(ZDOID id, Character pet, Ship ship) {
            if (ignoredCollisions.ContainsKey(id)) return;
            var pairs = new List<ColliderPair>();
            foreach (Collider petCollider in pet.GetComponentsInChildren<Collider>())
                foreach (Collider shipCollider in ship.GetComponentsInChildren<Collider>())
                    if (petCollider && shipCollider && !petCollider.isTrigger && !shipCollider.isTrigger) {
                        Physics.IgnoreCollision(petCollider, shipCollider, true);
                        pairs.Add(new ColliderPair { Pet = petCollider, Ship = shipCollider });
                    }
            ignoredCollisions[id] = pairs;
        }
        /// <summary>
        /// Re-enables each recorded pair whose colliders still exist, then forgets the pet.
        /// </summary>
        private void RestoreCollisions(ZDOID id) { List<ColliderPair> pairs; if (!ignoredCollisions.TryGetValue(id, out pairs)) return; foreach (ColliderPair pair in pairs) if (pair.Pet && pair.Ship) Physics.IgnoreCollision(pair.Pet, pair.Ship, false); ignoredCollisions.Remove(id); }
        /// <summary>
        /// Returns the closest listed ship whose squared distance is below 100, i.e. within 10 m.
        /// </summary>
        private static Ship FindShip(Vector3 position) { Ship best = null; float bestDistance = 100f; foreach (Ship ship in FindObjectsOfType<Ship>()) { string name = PrefabName(ship.gameObject); if (!Capacities.ContainsKey(name)) continue; float distance = (ship.transform.position - position).sqrMagnitude; if (distance < bestDistance) { best = ship; bestDistance = distance; } } return best; }
        /// <summary>
        /// Rigidbody and parent state captured before attaching, restored by ReleaseAttachment.
        /// </summary>
        private sealed class Attachment { public Transform PreviousParent; public Rigidbody Body; public bool WasKinematic, HadGravity; public RigidbodyConstraints PreviousConstraints; public Ship Ship; }
        private sealed class ColliderPair { public Collider Pet, Ship; }
        private readonly Dictionary<ZDOID, Attachment> attachments = new Dictionary<ZDOID, Attachment>();
        /// <summary>
        /// Parents the pet to the ship at its stored local offset and freezes its body. A repeat
        /// call for the same ship does nothing, so the scan can call it every 0.1 s; a different
        /// ship releases the old record first.
        /// </summary>
        private void AttachToShip(ZDOID id, Character animal, Ship ship, Vector3 local) {
            Attachment current; if (attachments.TryGetValue(id, out current)) { if (current.Ship == ship) return; ReleaseAttachment(id); }
            Rigidbody body = animal.GetComponent<Rigidbody>();
            var record = new Attachment { PreviousParent = animal.transform.parent, Body = body, WasKinematic = body && body.isKinematic, HadGravity = body && body.useGravity,
                PreviousConstraints = body ? body.constraints : RigidbodyConstraints.None, Ship = ship };
            // The body stops, loses gravity and is frozen on all axes, so only the ship's
            // transform moves it.
            if (body) { if (body.isKinematic) body.isKinematic = false; body.velocity = Vector3.zero; body.angularVelocity = Vector3.zero; body.useGravity = false; body.constraints = RigidbodyConstraints.FreezeAll; }
            // The parent is set with world position kept, then the local offset and identity
            // rotation snap the pet to its seat.
            animal.transform.SetParent(ship.transform, true); animal.transform.localPosition = local; animal.transform.localRotation = Quaternion.identity; attachments[id] = record;
        }
        /// <summary>
        /// Restores parent, constraints and gravity, zeroes velocities while the body is still
        /// non-kinematic, and sets the original kinematic flag last.
        /// </summary>
        private void ReleaseAttachment(ZDOID id) { Attachment record; if (!attachments.TryGetValue(id, out record)) return; attachments.Remove(id); if (!record.Body) return; record.Body.transform.SetParent(record.PreviousParent, true); record.Body.constraints = record.PreviousConstraints; record.Body.useGravity = record.HadGravity; if (!record.Body.isKinematic) { record.Body.velocity = Vector3.zero; record.Body.angularVelocity = Vector3.zero; } record.Body.isKinematic = record.WasKinematic; }
        /// <summary>
        /// Reconciles every tethered pet with its ship each scan. Pets whose ship is not loaded are
        /// released; on the owning client they are parented and idled; on other clients they are
        /// left unparented. Ropes are drawn for all. Records for pets no longer tethered are
        /// cleaned up afterwards.
        /// </summary>
        private void UpdateTethers()
        {
            var active = new HashSet<ZDOID>(); var ships = new Dictionary<ZDOID, Ship>();
            // Ships are indexed by ZDOID once per scan, so each pet's lookup is a dictionary hit.
            foreach (Ship ship in FindObjectsOfType<Ship>()) if (ship) { ZNetView view = ship.GetComponent<ZNetView>(); if (view && view.IsValid()) ships[view.GetZDO().m_uid] = ship; }
            foreach (Character animal in Character.GetAllCharacters()) {
                if (!animal || animal.IsDead()) continue; ZNetView view = animal.GetComponent<ZNetView>(); if (!view || !view.IsValid()) continue;
                ZDOID shipId = view.GetZDO().GetZDOID(ShipKey); if (shipId.Equals(ZDOID.None)) continue;
                ZDOID id = view.GetZDO().m_uid; active.Add(id); Ship ship;
                // An unloaded or destroyed ship releases the pet but keeps its ShipKey, so it
                // re-attaches when the ship is loaded again.
                if (!ships.TryGetValue(shipId, out ship) || !ship) { ReleaseAttachment(id); RestoreCollisions(id); continue; }
                IgnoreShipCollisions(id, animal, ship);
                // Only the ZDO owner parents the pet; other clients release any local parenting.
                if (view.IsOwner()) { AttachToShip(id, animal, ship, view.GetZDO().GetVec3(OffsetKey, Vector3.zero)); ForceIdle(animal); } else ReleaseAttachment(id);
                DrawRope(id, ship, animal);
            }
            foreach (ZDOID id in new List<ZDOID>(attachments.Keys)) if (!active.Contains(id)) ReleaseAttachment(id);
            foreach (ZDOID id in new List<ZDOID>(ignoredCollisions.Keys)) if (!active.Contains(id)) RestoreCollisions(id);
            // Removes ropes, attachments and ignored collisions for pets that did not appear
            // tethered in this scan.
            foreach (ZDOID id in new List<ZDOID>(ropes.Keys)) if (!active.Contains(id)) { if (ropes[id]) Destroy(ropes[id].gameObject); ropes.Remove(id); }
        }
        /// <summary>
        /// Linear search over loaded ships for the one with this ZDOID; null when none matches.
        /// </summary>
        private static Ship ResolveShip(ZDOID id) { foreach (Ship ship in FindObjectsOfType<Ship>()) { ZNetView view = ship.GetComponent<ZNetView>(); if (view && view.IsValid() && view.GetZDO().m_uid.Equals(id)) return ship; } return null; }
        /// <summary>
        /// Draws a 12-point leash from the ship's mast anchor to the pet's neck, created on first
        /// use and reused.
        /// </summary>
        private void DrawRope(ZDOID id, Ship ship, Character animal)
        {
            LineRenderer line; if (!ropes.TryGetValue(id, out line) || !line) { line = new GameObject("PPT_VisibleLeash").AddComponent<LineRenderer>(); line.useWorldSpace = true; line.positionCount = 12; line.startWidth = .055f; line.endWidth = .045f; line.numCapVertices = 2; line.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off; line.material = GetRopeMaterial(); ropes[id] = line; }
            Vector3 start = GetLeashMastAnchor(ship), end = animal.transform.TransformPoint(NeckOffset(PrefabName(animal.gameObject)));
            // Each point lies on the straight line and sags by 0.28·sin(πt), so the ends have no
            // sag and the midpoint hangs 0.28 m lower.
            for (int p = 0; p < line.positionCount; p++) { float t = p / (float)(line.positionCount - 1); Vector3 point = Vector3.Lerp(start, end, t); point += Vector3.down * Mathf.Sin(t * Mathf.PI) * .28f; line.SetPosition(p, point); }
        }
        /// <summary>
        /// VikingShip anchors at the x/z of a transform named like a mast, with a fixed height of
        /// 0.86 in ship space; other ships use a point 2.1 m above their origin.
        /// </summary>
        private static Vector3 GetLeashMastAnchor(Ship ship) {
            Transform transform = ship.transform;
            if (PrefabName(ship.gameObject) != "VikingShip") return transform.TransformPoint(new Vector3(0, 2.1f, 0));
            // Prefer the actual Viking mast transform before estimating its top.
            Vector3 local = new Vector3(0, 0.86f, 0); Transform mast = null;
            foreach (Transform candidate in ship.GetComponentsInChildren<Transform>(true)) {
                if (candidate == transform) continue;
                string name = candidate.name.ToLowerInvariant();
                if (name == "mast" || name == "mast(clone)" || name == "mast_root" || name == "mastroot") { mast = candidate; break; }
            }
            // Only the measured x and z are taken from the mast; the height stays at the fixed
            // value.
            if (mast) { Vector3 measured = transform.InverseTransformPoint(mast.position); local.x = measured.x; local.z = measured.z; }
            return transform.TransformPoint(local);
        }
        private Material ropeMaterial;
        /// <summary>
        /// Copies the material of the first loaded renderer whose name contains "rope"; otherwise
        /// builds a brown material on Standard or Sprites/Default. The result is cached and
        /// destroyed in OnDestroy.
        /// </summary>
        private Material GetRopeMaterial()
        {
            if (ropeMaterial) return ropeMaterial;
            foreach (Renderer renderer in Resources.FindObjectsOfTypeAll<Renderer>()) if (renderer && renderer.name.IndexOf("rope", StringComparison.OrdinalIgnoreCase) >= 0 && renderer.sharedMaterial) { ropeMaterial = new Material(renderer.sharedMaterial); break; }
            if (!ropeMaterial) { Shader shader = Shader.Find("Standard") ?? Shader.Find("Sprites/Default"); ropeMaterial = new Material(shader) { color = new Color(.43f, .31f, .18f) }; }
            return ropeMaterial;
        }
        /// <summary>
        /// Leash attachment point in the pet's local space per species, with a generic default for
        /// others.
        /// </summary>
        private static Vector3 NeckOffset(string species) => species == "Boar" ? new Vector3(0, .72f, .48f) : species == "Wolf" ? new Vector3(0, .93f, .42f) : species == "Asksvin" ? new Vector3(0, 1.35f, .85f) : species == "Moose" ? new Vector3(0, 2.2f, .95f) : species == "Lox" ? new Vector3(0, 2.5f, 1.55f) : new Vector3(0, .85f, .4f);
        /// <summary>
        /// Searches rings around the ship from 3 m (5 m for Lox) to 12 m in 1.5 m steps, 20
        /// directions 18° apart: 7 rings and 140 probes normally, 5 rings for Lox. A probe casts 30
        /// m down from 12 m above onto the terrain layer and needs a slope with dot ≥ 0.82 and a
        /// height from 0.5 m below to 4 m above the ship. A clear sphere above the spot must not
        /// touch Default, piece or static_solid colliders.
        /// </summary>
        private static bool TryFindLanding(Character pet, out Vector3 landing)
        {
            landing = Vector3.zero; Ship ship = FindShip(pet.transform.position); if (!ship) return false;
            string species = PrefabName(pet.gameObject);
            for (float distance = species == "Lox" ? 5f : 3f; distance <= 12f; distance += 1.5f)
                for (int direction = 0; direction < 20; direction++) {
                    float angle = direction * Mathf.PI * 2 / 20;
                    Vector3 origin = ship.transform.position + new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle)) * distance + Vector3.up * 12;
                    RaycastHit hit;
                    if (!Physics.Raycast(origin, Vector3.down, out hit, 30, LayerMask.GetMask("terrain"), QueryTriggerInteraction.Ignore) || Vector3.Dot(hit.normal, Vector3.up) < .82f || hit.point.y < ship.transform.position.y - .5f || hit.point.y > ship.transform.position.y + 4) continue;
                    float clearance = species == "Lox" ? 1.6f : .65f;
                    // The clearance sphere's radius is 0.65 m, or 1.6 m for Lox, centred 0.3 m
                    // above that radius so it clears the ground itself.
                    if (Physics.CheckSphere(hit.point + Vector3.up * (clearance + .3f), clearance, LayerMask.GetMask("Default", "piece", "static_solid"), QueryTriggerInteraction.Ignore)) continue;
                    // The pet is placed 0.15 m above the hit to avoid starting inside the terrain.
                    landing = hit.point + Vector3.up * .15f; return true;
                }
            return false;
        }
        /// <summary>
        /// Toggles follow for the targeted pet, with a message when the target is not a supported
        /// tamed species.
        /// </summary>
        private void ToggleFollowLookingAt() { Player player = Player.m_localPlayer; Camera camera = Camera.main; if (!player || !camera) return; Character animal = FindTargetPet(player, camera); if (!animal || !animal.IsTamed() || Weight(PrefabName(animal.gameObject)) < 0) { MessageHud.instance?.ShowMessage(MessageHud.MessageType.Center, Tr("Наведитесь на приручённого питомца"), 0, null, false); return; } ZNetView view = animal.GetComponent<ZNetView>(); if (!view || !view.IsValid()) return; SetFollow(animal, !view.GetZDO().GetBool(FollowKey, false)); }
        /// <summary>
        /// ZDO keys for the interaction hold: the holding player's ZDOID and the expiry time in
        /// network ticks.
        /// </summary>
        private const string HoldOwnerKey = "ppt_interaction_holder", HoldUntilKey = "ppt_interaction_until";
        /// <summary>
        /// Pet currently held still by the wheel or feeding, and the unscaled time of its next hold
        /// refresh.
        /// </summary>
        private Character heldInteractionPet; private float holdRefreshAt;
        /// <summary>
        /// Sets or clears follow on the pet's ZDO and recording the owner. It refuses while
        /// tethered, applies the AI target at once, and runs UpdateFollowPets immediately so the
        /// minimap pin appears without waiting for the scan.
        /// </summary>
        private void SetFollow(Character animal, bool following)
        {
            Player player = Player.m_localPlayer; ZNetView view = animal.GetComponent<ZNetView>(); if (!player || !view || !view.IsValid()) return; if (!view.IsOwner()) view.ClaimOwnership(); ZDO zdo = view.GetZDO();
            if (!zdo.GetZDOID(ShipKey).Equals(ZDOID.None)) { MessageHud.instance?.ShowMessage(MessageHud.MessageType.Center, Tr("Сначала высадите питомца с корабля"), 0, null, false); return; }
            zdo.Set(FollowKey, following); zdo.Set(FollowOwnerKey, following ? player.GetZDOID() : ZDOID.None);
            ApplyFollow(animal, following ? player.gameObject : null);
            MessageHud.instance?.ShowMessage(MessageHud.MessageType.Center, Tr(following ? "Питомец следует за вами" : "Питомец остаётся на месте"), 0, null, false);
            UpdateFollowPets();
        }
        /// <summary>
        /// Large species that follow a proxy kept 5.5 m from the player instead of the player
        /// directly.
        /// </summary>
        private static bool IsLargeFollower(Character animal) { string species = PrefabName(animal.gameObject); return species == "Lox" || species == "Asksvin" || species == "Moose"; }
        /// <summary>
        /// Points the MonsterAI's follow target at the player, at a proxy for large species, or at
        /// null to stop. The reflected setter is skipped when GetFollowTarget already returns the
        /// same object.
        /// </summary>
        private void ApplyFollow(Character animal, GameObject target)
        {
            MonsterAI monsterAI = animal.GetComponent<MonsterAI>(); ZNetView view = animal.GetComponent<ZNetView>(); if (!monsterAI || !view || !view.IsValid()) return;
            ZDOID id = view.GetZDO().m_uid;
            if (target && IsLargeFollower(animal)) {
                GameObject destination;
                if (!followDestinations.TryGetValue(id, out destination) || !destination) {
                    destination = new GameObject("PPT_FollowDistance_" + id.ToString()); followDestinations[id] = destination;
                }
                // The proxy sits 5.5 m from the player on the line toward the animal, at the
                // player's height. Player at (0,0,0) and animal at (3,1,4) give the flat direction
                // (0.6, 0, 0.8) and a goal of (3.3, 0, 4.4).
                Vector3 direction = animal.transform.position - target.transform.position; direction.y = 0;
                // An animal within 0.1 m of the player uses the direction behind the player
                // instead.
                if (direction.sqrMagnitude < .01f) direction = -target.transform.forward; direction.Normalize();
                Vector3 goal = target.transform.position + direction * 5.5f; goal.y = target.transform.position.y; destination.transform.position = goal; target = destination;
            } else { GameObject stale; if (followDestinations.TryGetValue(id, out stale)) { followDestinations.Remove(id); if (stale) Destroy(stale); } }
            MethodInfo setTarget = AccessTools.Method(typeof(MonsterAI), "SetFollowTarget", new[] { typeof(GameObject) });
            if (setTarget == null) return;
            MethodInfo getTarget = AccessTools.Method(typeof(MonsterAI), "GetFollowTarget", Type.EmptyTypes);
            // Because the proxy object is reused per pet, repeated calls only move it and do not
            // reset the AI target.
            if (getTarget != null && getTarget.Invoke(monsterAI, null) == (object)target) return;
            setTarget.Invoke(monsterAI, new object[] { target });
        }
        private readonly Dictionary<string, Sprite> petIcons = new Dictionary<string, Sprite>();
        private readonly List<Texture2D> petTextures = new List<Texture2D>();
        /// <summary>
        /// Loads each species' map and wheel icon from embedded resources, reading until the buffer
        /// is full or the stream ends. A missing resource or bad image is logged and that species
        /// gets no icon.
        /// </summary>
        private void LoadPetIcons()
        {
            foreach (string prefab in new[] { "Boar", "Wolf", "Lox", "Asksvin", "Moose" }) {
                string resource = "PerfectPetTransit.assets." + prefab + ".png";
                try {
                    using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource)) {
                        if (stream == null) { Logger.LogWarning("Missing icon: " + resource); continue; }
                        byte[] bytes = new byte[stream.Length]; int offset = 0; while (offset < bytes.Length) { int read = stream.Read(bytes, offset, bytes.Length - offset); if (read <= 0) break; offset += read; }
                        var texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                        if (!texture.LoadImage(bytes)) { Destroy(texture); continue; }
                        texture.filterMode = FilterMode.Bilinear; petTextures.Add(texture);
                        petIcons[prefab] = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f), 100f);
                        Logger.LogInfo("Follower map icon loaded: " + prefab + " (" + texture.width + "x" + texture.height + ")");
                    }
                } catch (Exception exception) { Logger.LogWarning("Icon load failed: " + exception.Message); }
            }
        }
        /// <summary>
        /// Minimap pins for the local player's followers, keyed by pet ZDOID.
        /// </summary>
        private readonly Dictionary<ZDOID, Minimap.PinData> petPins = new Dictionary<ZDOID, Minimap.PinData>();
        private void ClearPetPins() { if (Minimap.instance) foreach (Minimap.PinData pin in petPins.Values) if (pin != null) Minimap.instance.RemovePin(pin); petPins.Clear(); }
        /// <summary>
        /// For each living tamed pet with an icon that follows the local player and is not
        /// tethered, the owning client re-applies the follow target, and every client keeps a
        /// minimap pin at its position. Pins and proxies for pets that stop qualifying are removed,
        /// and the pin images are enlarged.
        /// </summary>
        private void UpdateFollowPets()
        {
            // Without a minimap or local player, the pin records are forgotten.
            if (!Minimap.instance || !Player.m_localPlayer) { petPins.Clear(); return; }
            var active = new HashSet<ZDOID>(); Player player = Player.m_localPlayer; ZDOID playerId = player.GetZDOID();
            foreach (Character animal in Character.GetAllCharacters()) {
                if (!animal || animal.IsDead() || !animal.IsTamed()) continue;
                string prefab = PrefabName(animal.gameObject); Sprite icon; if (!petIcons.TryGetValue(prefab, out icon)) continue;
                ZNetView view = animal.GetComponent<ZNetView>(); if (!view || !view.IsValid()) continue;
                ZDO zdo = view.GetZDO(); if (!zdo.GetBool(FollowKey, false)) continue;
                ZDOID owner = zdo.GetZDOID(FollowOwnerKey); if (!owner.Equals(playerId) || !zdo.GetZDOID(ShipKey).Equals(ZDOID.None)) continue;
                ZDOID id = zdo.m_uid; active.Add(id);
                // Re-applying follow on each scan moves a large pet's proxy to track the player.
                if (view.IsOwner()) ApplyFollow(animal, player.gameObject);
                Minimap.PinData pin;
                if (!petPins.TryGetValue(id, out pin) || pin == null) {
                    // A new pin is created without a label and unchecked.
                    pin = Minimap.instance.AddPin(animal.transform.position, Minimap.PinType.Icon0, "", false, false, 0L, new Splatform.PlatformUserID());
                    petPins[id] = pin;
                    // The pin icon is set through reflection on m_icon to the species sprite.
                    FieldInfo field = AccessTools.Field(pin.GetType(), "m_icon"); if (field != null) field.SetValue(pin, icon);
                }
                pin.m_pos = animal.transform.position;
            }
            // Pins of pets that no longer qualify are removed from the minimap and from the
            // dictionary.
            foreach (ZDOID id in new List<ZDOID>(petPins.Keys)) if (!active.Contains(id)) { Minimap.PinData pin = petPins[id]; if (pin != null) Minimap.instance.RemovePin(pin); petPins.Remove(id); }
            foreach (ZDOID id in new List<ZDOID>(followDestinations.Keys)) if (!active.Contains(id)) { if (followDestinations[id]) Destroy(followDestinations[id]); followDestinations.Remove(id); }
            // Minimap images showing one of the pet sprites are scaled to 2.1×; this runs only
            // while at least one pin exists.
            if (petPins.Count > 0) foreach (Image image in Minimap.instance.GetComponentsInChildren<Image>(true)) if (image && image.sprite) foreach (Sprite icon in petIcons.Values) if (image.sprite == icon) { image.rectTransform.localScale = new Vector3(2.1f, 2.1f, 1f); break; }
        }
        /// <summary>
        /// Switching to a different pet releases the previous hold first. The refresh time is
        /// zeroed so the new hold is written immediately.
        /// </summary>
        private void BeginPetInteractionHold(Character animal)
        {
            if (heldInteractionPet != animal) ReleasePetInteractionHold();
            heldInteractionPet = animal; holdRefreshAt = 0f;
            RefreshPetInteractionHold();
        }
        /// <summary>
        /// While the wheel is open or a feed runs, every 0.5 s claims the pet, records the local
        /// player as holder with an expiry 2 s ahead in network time, and stops its movement. The
        /// expiry outlasts the refresh interval, so a hold lapses only if refreshes stop.
        /// </summary>
        private void RefreshPetInteractionHold()
        {
            if (!heldInteractionPet || (!menuOpen && !handFeeding) || !Player.m_localPlayer || !ZNet.instance) return;
            if (Time.unscaledTime < holdRefreshAt) return; holdRefreshAt = Time.unscaledTime + .5f;
            ZNetView view = heldInteractionPet.GetComponent<ZNetView>();
            if (!view || !view.IsValid() || !heldInteractionPet.IsTamed() || heldInteractionPet.IsDead()) { return; }
            // The hold is written only once ownership is confirmed; otherwise it waits for the
            // next refresh.
            if (!view.IsOwner()) view.ClaimOwnership(); if (!view.IsOwner()) return;
            ZDO zdo = view.GetZDO(); zdo.Set(HoldOwnerKey, Player.m_localPlayer.GetZDOID());
            zdo.Set(HoldUntilKey, ZNet.instance.GetTime().Ticks + TimeSpan.TicksPerSecond * 2L);
            BaseAI ai = heldInteractionPet.GetComponent<BaseAI>();
            if (ai) StopHeldPet(ai, heldInteractionPet);
        }
        /// <summary>
        /// Clears the hold keys only when this client owns the pet and is the recorded holder, so
        /// it never erases another player's hold.
        /// </summary>
        private void ReleasePetInteractionHold()
        {
            if (heldInteractionPet && Player.m_localPlayer) {
                ZNetView view = heldInteractionPet.GetComponent<ZNetView>();
                if (view && view.IsValid() && view.IsOwner() && view.GetZDO().GetZDOID(HoldOwnerKey).Equals(Player.m_localPlayer.GetZDOID())) { view.GetZDO().Set(HoldUntilKey, 0L); view.GetZDO().Set(HoldOwnerKey, ZDOID.None); }
            }
            heldInteractionPet = null;
        }
        /// <summary>
        /// Stops AI movement, and also stops horizontal motion when the pet is on the ground and
        /// not tethered, since tethered bodies are frozen by AttachToShip.
        /// </summary>
        private static void StopHeldPet(BaseAI ai, Character animal)
        {
            ai.StopMoving(); ZNetView view = animal.GetComponent<ZNetView>();
            if (animal.IsOnGround() && view && view.IsValid() && view.GetZDO().GetZDOID(ShipKey).Equals(ZDOID.None)) animal.StopMovementXZ();
        }
        /// <summary>
        /// Skips BaseAI.UpdateAI entirely for any pet whose ZDO records a ship, so the AI does not
        /// steer a pet parented to a deck.
        /// </summary>
        [HarmonyPatch(typeof(BaseAI), "UpdateAI")]
        private static class SuppressTetheredAI { private static bool Prefix(BaseAI __instance) { ZNetView view = __instance.GetComponent<ZNetView>(); return !view || !view.IsValid() || view.GetZDO().GetZDOID(ShipKey).Equals(ZDOID.None); } }
        /// <summary>
        /// Patches UpdateAI(float) wherever BaseAI, MonsterAI or AnimalAI declare it. When
        /// InteractionHoldPolicy.Active, given the current time, the hold expiry, ownership, holder
        /// presence, tame state and death state, reports a hold, the pet is stopped and the
        /// original update is skipped.
        /// </summary>
        [HarmonyPatch]
        private static class PauseInteractingPetAI
        {
            private static IEnumerable<MethodBase> TargetMethods() { foreach (Type type in new[] { typeof(BaseAI), typeof(MonsterAI), typeof(AnimalAI) }) { MethodInfo method = AccessTools.DeclaredMethod(type, "UpdateAI", new[] { typeof(float) }); if (method != null) yield return method; } }
            private static bool Prefix(BaseAI __instance, ref bool __result)
            {
                if (!ZNet.instance) return true;
                ZNetView view = __instance.GetComponent<ZNetView>(); Character animal = __instance.GetComponent<Character>();
                if (!view || !view.IsValid() || !animal) return true;
                ZDO zdo = view.GetZDO(); if (!InteractionHoldPolicy.Active(ZNet.instance.GetTime().Ticks, zdo.GetLong(HoldUntilKey, 0L), view.IsOwner(), !zdo.GetZDOID(HoldOwnerKey).Equals(ZDOID.None), animal.IsTamed(), animal.IsDead())) return true;
                // The skipped update reports true as its result.
                StopHeldPet(__instance, animal); __result = true; return false;
            }
        }
    }
}
