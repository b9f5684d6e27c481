/*
 * Runs the app on two threads. Main first sets up the pad, touch, renderer, main frame buffer,
 * shaders, audio and game. It then starts UpdateSceneMain on a second thread and runs RenderMain
 * on its own. The update thread ticks at Config.FPS: each tick reads input into a fresh
 * InputState, updates sound and the game, and queues draw requests. The render thread draws and
 * swaps whenever the renderer reports a frame. The threads share endRender and renderFPS under
 * renderSync. Once appData.EndApp is set, both loops end, Main joins the updater and releases the
 * resources.
 */
using Sce.PlayStation.Core.Graphics;
using Color        = Sce.PlayStation.Core.Vector4;
using System.Threading;
using System.Diagnostics;
using Rat;
using Rat.Snd;
using Mivirel.Scene;


namespace            Mivirel                            {
public           class                     AppMain       {
    /// <summary>ゲームパッド</summary>
    private static InputGamePad   gamePad     = null;
    // 描画
    private static Renderer       renderer    = null;
    private static AudioPlayer    audioPlayer = null;
    private static AppData        appData     = null;
    private static Game           game        = null;
    /// <summary>レンダリング同期</summary>
    private static object         renderSync = new object();
    /// <summary>
    /// Set only by the update thread when appData.EndApp is true; the render loop checks it on
    /// every pass and returns once it is set.
    /// </summary>
    private static bool           endRender  = false;
    /// <summary>
    /// Written by the render thread every 60 swaps and copied into appData by the update thread;
    /// both sides take renderSync.
    /// </summary>
    private static float          renderFPS = 0;


    #region メイン

    /// <summary>
    /// メインメソッド
    /// </summary>
    public static void Main(string[] args) {
        Initialize();

        endRender = false;
        renderFPS = 0f;
        // RenderMain returns only after the updater sets endRender, and the updater returns right
        // after setting it, so Join waits at most a moment.
        Thread updater = new Thread(new ThreadStart(UpdateSceneMain));
        updater.Start();
        RenderMain();
        updater.Join();

        // Release comes after both loops have ended, so no thread still uses the renderer, pad or
        // audio player.
        game = null;
        renderer.Dispose(); renderer = null;
        gamePad.Term(); gamePad = null;
        audioPlayer.Dispose(); audioPlayer = null;
    }


    /// <summary>初期化</summary>
    public static void Initialize() {
        gamePad = new InputGamePad();
        gamePad.Init(0);
        Inpt.Touch     = new TouchState();

        renderer             = Renderer.Instance();
        Rndr.Ref        = renderer;
        renderer.Initialize(Config.ScreenWidth, Config.ScreenHeight);
        // Screen is sized from what the renderer reports after Initialize, not from the Config
        // values passed in.
        Rndr.Screen   = new Screen(renderer.GetScreenWidth(), renderer.GetScreenHeight());
        /// フレームバッファ追加
        if (Config.UseDeviceSizeForMainBuff) {
            renderer.AddFrameBuffer(FrameBuffName.MainBuff, FrameBuffTexName.MainBuffTex, 
                                    Rndr.Ref.GetScreenWidth(), Rndr.Ref.GetScreenHeight());
        } else {
            // Fixed size from Config, 960x544 by default, used when the buffer does not follow the
            // device screen.
            renderer.AddFrameBuffer(FrameBuffName.MainBuff, FrameBuffTexName.MainBuffTex, 
                                    Config.MainBuffSizeW, Config.MainBuffSizeH);
        }
        /// シェーダー
        renderer.AddAndLoadShader(ShaderName.SimpleColor, "SimpleColor.cgx");
        renderer.AddAndLoadShader(ShaderName.Simple, "Simple.cgx");

        audioPlayer = new AudioPlayer();
        // Published through the static slot; UpdateScene reaches the player as Snd.Ref.Update each
        // tick.
        Snd.Ref      = audioPlayer;

        appData                = new AppData();
        game                   = new Game();
        // Runs last, after Inpt.Touch, Rndr.Ref, Rndr.Screen and Snd.Ref are set, so the game can
        // use them during setup.
        game.Initialize(appData);
    }


    /// <summary>更新処理を繰り返すスレッド</summary>
    public static void UpdateSceneMain() {
        Stopwatch sw = new Stopwatch();
        sw.Start();

        // Integer division: with the default 60, 1000/60 gives 16 ms, so ticks run about 62.5
        // times a second.
        long frameDraw = 1000/Config.FPS;
        int fpsCnt = 0;
        // nextTime is an absolute deadline moved forward by frameDraw per tick, so late polls do
        // not add drift.
        long nextTime = sw.ElapsedMilliseconds+frameDraw;
        long time1 = sw.ElapsedMilliseconds, time2;

        while (true) {
            System.Threading.Thread.Sleep(1);
            time2 = sw.ElapsedMilliseconds;
            if (time2 >= nextTime) {
                UpdateScene();
                RequestToDraw();
                nextTime += frameDraw;
                // Caps the backlog at three frames. With frameDraw 16 and time2 1000, a deadline
                // of 900 becomes 952, so about four quick ticks run and then the loop waits again.
                if (nextTime < time2-frameDraw*3)
                    { nextTime = time2-frameDraw*3; }

                // FPS表示
                if (fpsCnt == 0) time1 = sw.ElapsedMilliseconds;
                fpsCnt ++;
                if (60 <= fpsCnt) {
                    // Average over the window. Example: 944 ms since the window's first tick gives
                    // 60*1000/944, about 63.6.
                    appData.GameFPS = fpsCnt*1000.0f/(sw.ElapsedMilliseconds-time1);
                    fpsCnt=0;
                }
            }

            if (appData.EndApp) {
                // Setting the flag under the lock lets the render thread see it on its next pass
                // before it draws again.
                lock (renderSync) { endRender = true; }
                return;
            }

            lock (renderSync) {
            // Copies the render rate every pass so game code can read it from appData without
            // touching the lock.
            appData.RenderFPS = renderFPS;
            }
        }
    }


    /// <summary>描画処理を繰り返す</summary>
    public static void RenderMain() {
        Stopwatch sw = new Stopwatch();
        sw.Start();

        int fpsCnt = 0;
        long time1 = sw.ElapsedMilliseconds;

        while (true) {
            // Lets the platform handle its system events on the main thread once per pass.
            Sce.PlayStation.Core.Environment.SystemEvents.CheckEvents();
            System.Threading.Thread.Sleep(1);

            lock (renderSync) { if (endRender) return; }
            renderer.UpdateLoad();
            bool render = false;
            // Swapping and counting happen only when the renderer reports that it produced a
            // frame.
            renderer.Render(out render);
            if (render) {
                renderer.SwapBuffers();

                fpsCnt ++;
                if (fpsCnt == 60) {
                    // FPS表示
                    lock (renderSync) {
                    // 60 frames times 1000 over the elapsed ms; 1000 ms gives 60 FPS.
                    renderFPS = 60000.0f/(sw.ElapsedMilliseconds-time1);
                    }
                    fpsCnt = 0;
                    time1 = sw.ElapsedMilliseconds;
                }
            }
        }
    }


    /// <summary>ゲーム更新処理
    /// <para>フレームごとの更新処理を書く。
    /// プログラムのメインループと同じ。</para>
    /// </summary>
    public static void UpdateScene() {
        // 入力バッファを作る
        Inpt.Ref = new InputState();

        // デバイス入力の更新
        gamePad.Update();
        // Inpt.Ref is replaced each tick, so this tick's snapshot is filled here; any code that
        // kept the old object still sees the previous tick.
        Inpt.Ref.Trig        = gamePad.Trig;
        Inpt.Ref.Scan        = gamePad.Scan;
        Inpt.Ref.AnalogLeftX  = gamePad.AnalogLeftX;
        Inpt.Ref.AnalogLeftY  = gamePad.AnalogLeftY;
        Inpt.Ref.AnalogRightX = gamePad.AnalogRightX;
        Inpt.Ref.AnalogRightY = gamePad.AnalogRightY;
        Inpt.Touch.Update();
        Snd.Ref.Update();


        // 本体更新
        game.Update();
    }


    /// <summary>描画リクエスト</summary>
    public static void RequestToDraw() {
        // 描画登録　シーンの活性状態で内容変更
        renderer.BeginDrawRequest();

        // シーン毎の描画
        game.AddRenderRequest();

        // The game's requests are registered only between BeginDrawRequest and EndDrawRequest.
        renderer.EndDrawRequest();
    }


    /// <summary>アプリ終了時の解放処理Managed</summary>
    public static void Dispose() {
        // Releases the same three resources as the end of Main, but leaves the static fields set.
        audioPlayer.Dispose();
        renderer.Dispose();
        gamePad.Term();
    }


    #endregion   //+= メイン

}              // End of Class
}              // End of Namespace
