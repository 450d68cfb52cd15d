/*
 * Switches the game language and reads the wolf's hover prompt each time. Each check confirms the
 * Follow and Interaction menu texts are translated, and that an unknown language falls back to
 * English.
 */
using Xunit;

namespace Tests
{
    public class LanguageTests : PluginTest
    {
        private string Prompt(string language)
        {
            // The prompt is read only after a 1.1 s wait, so each assertion sees text produced
            // after the language switch.
            Run("language " + language, "wait 1.1");
            return Pet("Wolf").GetComponent<Tameable>().GetHoverText();
        }

        [Fact]
        public void TextsFollowTheSelectedLanguage()
        {
            Run("spawn Wolf 0 3");
            Assert.EndsWith("] Folgen\n[<color=yellow>Shift + E</color>] Interaktionsmenü", Prompt("German"));
            Assert.EndsWith("] Следовать\n[<color=yellow>Shift + E</color>] Меню взаимодействия", Prompt("Russian"));
            Assert.EndsWith("] Follow\n[<color=yellow>Shift + E</color>] Interaction menu", Prompt("Klingon"));
            Assert.EndsWith("] 跟随\n[<color=yellow>Shift + E</color>] 交互菜单", Prompt("Chinese Simplified"));
            Assert.EndsWith("] Seguir\n[<color=yellow>Shift + E</color>] Menu de interação", Prompt("Portuguese (Brazil)"));
            // Wheel slot 5 reports its approach message in the selected language too.
            Assert.Contains("message: Aproxime-se do seu animal", Run("key E LeftShift", "key Alpha5"));
        }
    }
}
