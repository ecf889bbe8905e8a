/*
 * RegisterAll maps each scene name to a builder that EngineLoop runs when that scene loads. Each
 * builder makes a root named after the scene, usually adds that scene's script, and builds the
 * children under it. Three names get only an empty root. Given the 1024 x 768 screen centred on
 * (0, 0), objects placed at y 1000 or 2000 start outside the visible area, above its top edge at
 * 384.
 */
using UnityEngine;
using ValnoNor.Component;
using ValnoNor.Games.Common.UI;
using ValnoNor.Controls;
using ValnoNor.Scenes;
using ValnoNor.Scenes.Intro;
using ValnoNor.Scenes.Title;
using ValnoNor.UI;
using ValnoNor.UI.Carousel;
using static Player.Build;

namespace Player
{
    /// <summary>
    /// The game's scenes, as the scene files would lay them out: each root carries its scene script, with the
    /// children, components, sizes, positions and inspector values that the scripts look up.
    /// </summary>
    public static class Scenes
    {
        public static void RegisterAll()
        {
            EngineLoop.RegisterScene("Splash", Splash);
            EngineLoop.RegisterScene("Title", Title);
            EngineLoop.RegisterScene("MainGame", MainGame);
            EngineLoop.RegisterScene("MainMenu", MainMenu);
            EngineLoop.RegisterScene("ProfileNaming", ProfileNaming);
            EngineLoop.RegisterScene("Help", Help);
            EngineLoop.RegisterScene("Carousels", Carousels);
            // Each lambda captures the local copy, so each registered builder makes a root
            // carrying its own scene's name.
            foreach (string empty in new[] { "ParentsArea", "ProfileSelection", "ProfilePic" })
            {
                string name = empty;
                EngineLoop.RegisterScene(name, () => Obj(name));
            }
            Prefabs.RegisterAll();
        }

        static void Splash()
        {
            GameObject root = Obj("Splash");
            root.AddComponent<SB_SplashScene>();
            // Both animals start at x -700, left of the screen's edge at -512.
            Sprite("Gruffalo", root, "splash_gruffalo", -700, -200).AddComponent<Animator>();
            Sprite("Mouse", root, "splash_mouse", -700, -250).AddComponent<Animator>();
            string[] faded = { "BBC_Karrot", "BBC_Logo", "BBC_Valnonor", "title1", "title2" };
            for (int i = 0; i < faded.Length; i++)
                Sprite(faded[i], root, faded[i].ToLower(), 0, 200 - i * 80).AddComponent<SB_FadeOut>();
        }

        static void Title()
        {
            GameObject root = Obj("Title");
            root.AddComponent<SB_TitleScene>();

            GameObject gruffalo = Sprite("Gruffalo", root, "title_gruffalo", -300, -150);
            gruffalo.AddComponent<Animator>();
            Animated("blink", Obj("head", gruffalo, 0, 120), "title_gruffalo_blink");
            // The head child with its blink animation already exists when IntroGruffalo is added,
            // and _ready is set at build time.
            gruffalo.AddComponent<IntroGruffalo>()._ready = true;

            GameObject mouse = Sprite("Mouse", root, "title_mouse", -150, -250);
            mouse.AddComponent<Animator>();
            Animated("mouseBlink", mouse, "title_mouse_blink", 0, 20);
            mouse.AddComponent<MouseAnimator>()._ready = true;

            Animated("Woodpecker", root, "woodpecker", 350, 100).AddComponent<Woodpecker>();

            // Uses a 120 x 120 collider instead of the default 80 x 60.
            GameObject promo = Button("AppPromoButton", root, -400, 250, 120, 120);
            Sprite("img", Obj("Content", promo), "promo/game1");
            Button("YorkshireTeaButton", root, 400, 250, 120, 120);

            GameObject menu = Obj("MenuButtons", root, 0, -50);
            for (int n = 1; n <= 3; n++)
            {
                // The three buttons sit at x -220, 0 and 220 with 160 x 160 colliders. Each has a
                // Content child holding three stickers at x -40, 0 and 40, y -60, plus a Locked
                // padlock.
                GameObject button = Button("Button" + n, menu, (n - 2) * 220, 0, 160, 160);
                GameObject content = Obj("Content", button);
                for (int i = 1; i <= 3; i++)
                {
                    GameObject sticker = Obj("Sticker" + i, content, (i - 2) * 40, -60);
                    Sprite("Icon", sticker, "sticker" + i + "_collect");
                    // Background is added after Icon, so it is the later sibling under each
                    // sticker.
                    Sprite("Background", sticker, "sticker_bg");
                }
                Animated("padlock", Obj("Locked", content), "padlock");
            }
        }

        static void MainGame()
        {
            GameObject root = Obj("MainGame");
            root.AddComponent<MainGameScene>();
            GameObject game = Obj("Game", root);

            // The sky sits at z 5. Most other objects are at 0, with GameText at -1 and the nuts
            // at -2.
            Sprite("Sky", game, "sky", 0, 0, 5);

            GameObject gruffalo = Sprite("Gruffalo", game, "game_gruffalo");
            gruffalo.AddComponent<Animator>();
            gruffalo.AddComponent<GruffaloSprite>();
            Animated("Face", Obj("Head", gruffalo, 0, 100), "head_idle");

            Animated("Mouse", Obj("Mouse", game), "mouse_walk");

            // Starts at y 1000, outside the screen.
            Sprite("DragNut", game, "log_game_nut1", 0, 1000, -2);

            GameObject text = Obj("GameText", game, 0, 0, -1);
            Text("ScoreTitle", text, 0, 0, "Score");
            Text("ScoreText", text, 0, 0);

            Sprite("Paw", game, "progress_loaded0");

            GameObject logButton = Obj("LogButton", game);
            logButton.AddComponent<Animator>();
            // The log button gets an 80 x 80 collider and an Animator, but no SB_Button.
            Collider(logButton, 80, 80);
            Sprite("Tree", logButton, "log_game_tree1", 0, 10);
            Sprite("Nut", logButton, "log_game_nut1", 0, -20);

            for (int layer = 1; layer <= 3; layer++)
                Sprite("Layer" + layer + "Item1", game, "layer" + layer + "_item1", 0, 2000);

            for (int type = 1; type <= 3; type++)
            {
                GameObject tree = Obj("Tree" + type, game, 0, 2000);
                tree.AddComponent<Animator>();
                // Offsetting the 50 x 100 box up by 50 makes it run from the tree's origin to 100
                // above it.
                Collider(tree, 50, 100, 0, 50);
                // TreeData.type counts from 0, so Tree1 gets type 0. Its layer stays at the
                // default of 0.
                tree.AddComponent<TreeData>().type = type - 1;
                Animated("Tree", tree, "tree" + type);
            }

            // The thrown nut starts at y 2000 and z -2, with its target and velocity left at their
            // defaults.
            Sprite("ThrowNut", game, "log_game_nut1", 0, 2000, -2).AddComponent<ThrowNutData>();
        }

        static void MainMenu()
        {
            GameObject root = Obj("MainMenu");
            root.AddComponent<SB_MainMenuScene>();

            GameObject items = Obj("BoxItems", root);
            string[] groups = { "animal", "char", "block", "bird", "mat" };
            // Builds ten sprites: x = -400 + g * 200 gives columns from -400 to 400, and y = 100 +
            // i * 60 gives rows at 160 and 220. For example, "bird2" sits at (200, 220).
            for (int g = 0; g < groups.Length; g++)
                for (int i = 1; i <= 2; i++)
                    Sprite(groups[g] + i, items, groups[g] + i, -400 + g * 200, 100 + i * 60).AddComponent<Animator>();
            Sprite("mat", root, "mat", 0, -250).AddComponent<Animator>();

            Obj("menuItemTimer", root).AddComponent<SB_Timer>();

            GameObject hitAreas = Obj("HitAreas", root);
            // The MainGame hit area is a bare 300 x 200 collider at y -50, with no sprite or
            // button script.
            Collider(Obj("hit_MainGame", hitAreas, 0, -50), 300, 200);

            // The loader is added last and built inactive.
            Loader(root);
        }

        static void ProfileNaming()
        {
            GameObject root = Obj("ProfileNaming");
            root.AddComponent<SB_ProfileNamingScene>();
            Button("ok_btn", root, 0, -200);
            // The keyboard gets its script but no children here.
            Obj("Keyboard", root, 0, -300).AddComponent<SB_Keyboard>();
            Text("title", Obj("text", root, 0, 250), 0, 0);
            Text("text_input", Obj("profile_name", root, 0, 100), 0, 0);
            Loader(root);
        }

        static void Help()
        {
            GameObject root = Obj("Help");
            root.AddComponent<SB_HelpScene>();
            Text("title", Obj("text", root, 0, 300), 0, 0);
            // An empty holder at z -1.
            Obj("help_holder", root, 0, 0, -1);
            Button("prev_btn", root, -450, 0);
            Button("next_btn", root, 450, 0);
        }

        /// <summary>The carousel library's example: a strip of each kind and a draggable item.</summary>
        static void Carousels()
        {
            GameObject root = Obj("Carousels");

            GameObject strip = Obj("BaseCarousel", root, 0, 250);
            strip.AddComponent<SB_BaseCarousel>();
            Obj("Content", strip);
            // The bounds object has no sprite or collider; only its y scale of 120 is set.
            Obj("CarouselBounds", strip).transform.localScale = new Vector3(1, 120, 1);

            GameObject carousel = Obj("Carousel", root, 0, 50);
            Obj("Content", carousel);
            // Collider returns the box it adds, so the same 1 x 1 collider is both on the object
            // and assigned to box_collider.
            carousel.AddComponent<SB_Carousel>().box_collider = Collider(carousel, 1, 1);

            // Carousel2 gets its script and no children here.
            Obj("Carousel2", root, 0, -150).AddComponent<SB_Carousel2>();

            GameObject draggable = Sprite("Draggable", root, "draggable", 0, -300);
            Collider(draggable, 64, 64);
            // SpriteName matches the sprite the object was built with.
            draggable.AddComponent<SB_DraggableContentItem>().SpriteName = "draggable";

            // Example is a sibling of the carousels under the root, which is where
            // CarouselExample's transform.parent.Find lookups search.
            Obj("Example", root).AddComponent<CarouselExample>();
        }

        /// <summary>The loading screen a scene shows while the next one loads; hidden until then.</summary>
        static void Loader(GameObject root)
        {
            // The loader sits at z -50 under the scene root, lower than the popups at -10.
            GameObject loader = Obj("Loader", root, 0, 0, -50);
            loader.AddComponent<SB_Loader>();
            Text("loadingtxt", loader, 0, 0);
            loader.SetActive(false);
        }
    }
}
