/*
 * Keeps a single renderer that owns the graphics context and named tables of shaders, models,
 * textures and offscreen framebuffers, and draws frames from request lists. Game code builds a
 * request with BeginDrawRequest, AddRequestGroup and EndDrawRequest under one lock. Render takes
 * the finished request under the main lock and draws it group by group; each group sets its
 * target, clears, shader, blend and depth state before drawing its models. Models are built one
 * per UpdateLoad call, which also loads the textures their materials name. Initialize must run
 * first, since it creates the context and tables.
 */
using System;
using Sce.PlayStation.Core;
using System.Collections.Generic;
using Sce.PlayStation.Core.Graphics;

using Rat.Gra;

namespace Rat
{
    public class Renderer : IDisposable
    {
        //---- ライフサイクル
        public static Renderer Instance()
        {
            // Returns the shared renderer. The static field is already set when the class loads,
            // so the first call finds it non-null.
            if (instance == null)
            {
                instance = new Renderer();
            }
            return instance;
        }
        private static Renderer instance = new Renderer();
        
        //---- リソース管理
        private   DisposableDict<string,ShaderUnit>      ShaderManager;
        /// <summary>
        /// These tables are keyed by name and created in Initialize. Render looks up shaders,
        /// models, textures and framebuffers by the names given in each request.
        /// </summary>
        private   DisposableDict<string,ModelEntry>      ModelManager;
        private   DisposableDict<string,TexInfo>         TexManager;
        private   DisposableDict<string,FrameBufferInfo> frameBufferManager;

        /// <summary>
        /// Key of the 16×16 black texture made in Initialize. Render binds it for any material
        /// texture name the texture table lacks.
        /// </summary>
        private   static string BlackTexName = "BlackTex"; 


        //---- レンダリング先
        private GraphicsContext GContext { get; set; }
        /// <summary>
        /// Holds the screen size reported by the context at Initialize. The getters read it under
        /// the main lock.
        /// </summary>
        private ScreenInfo      screenInfo;

        //---- ロード管理
        private object mainSync = new object();
        /// <summary>
        /// Guards only renderRequest and drawRequested, so requests can be built while Render holds
        /// mainSync. Render takes this lock while already holding mainSync.
        /// </summary>
        private object drawRequestSync = new object();
        /// <summary>
        /// Set when a model entry is added. It is cleared by updateModelLoad once a pass finds
        /// every model built, and UpdateLoad does nothing while it is false.
        /// </summary>
        private bool loadRequested = false;
        /// <summary>
        /// True only between EndDrawRequest and the next Render or BeginDrawRequest. It marks the
        /// current request as complete and ready to draw.
        /// </summary>
        private bool drawRequested = false;

        //---- リクエスト
        private RenderRequest renderRequest   = new RenderRequest();

        //---- レンダー情報
        private Dictionary<int, string> lastTexture = new Dictionary<int, string>();
     
        /// <summary>
        /// Private, so the only instance comes from Instance().
        /// </summary>
        private Renderer()
        {
        }

        /// <summary>
        /// Creates the context, the empty tables and a fresh request, and clears both flags. It
        /// then records the screen size reported by the context and registers the black fallback
        /// texture.
        /// </summary>
        public void Initialize(int screenWidth, int screenHeight)
        {
            lock (mainSync)
            {
                GContext         = new GraphicsContext();
                ShaderManager    = new DisposableDict<string,ShaderUnit>();
                ModelManager     = new DisposableDict<string,ModelEntry>();
                TexManager       = new DisposableDict<string, TexInfo>();
                frameBufferManager  = new DisposableDict<string, FrameBufferInfo>();

                loadRequested    = false;
                drawRequested    = false;
                renderRequest    = new RenderRequest();

                screenInfo = new ScreenInfo();
                screenInfo.Width        = GContext.Screen.Width;
                screenInfo.Height       = GContext.Screen.Height;
                screenInfo.AspectRatio  = GContext.Screen.AspectRatio;

                //黒テクスチャの生成
                TexInfo bti = new TexInfo();
                // An empty path keeps TexInfo.Load from ever replacing this texture.
                bti.FilePath = "";
                // With mipmaps on, a 16×16 texture has levels 16, 8, 4, 2 and 1 pixels wide. Each
                // level gets width×height pixels of four bytes, e.g. 16×16×4 = 1024 bytes for
                // level 0.
                bti.Tex = new Texture2D(16, 16, true, PixelFormat.Rgba, PixelBufferOption.None);
                for (int i = 0; i < bti.Tex.LevelCount; i++)
                {
                    int width  = bti.Tex.GetMipmapWidth(i);
                    int height = bti.Tex.GetMipmapHeight(i);
                    List<byte> buff = new List<byte>();
                    for (int x = 0; x < width; x++)
                    {
                        for (int y = 0; y < height; y++)
                        {
                            // Each pixel is opaque black: zero red, green and blue, with full
                            // alpha.
                            buff.Add(0x00);
                            buff.Add(0x00);
                            buff.Add(0x00);
                            buff.Add(0xff);
                        }
                    }
                    bti.Tex.SetPixels(i, buff.ToArray());
                }

                TexManager.Add(BlackTexName, bti);


            }
        }
        
        /// <summary>
        /// Framebuffers are disposed before the texture table that holds their color textures.
        /// </summary>
        public void Dispose()
        {
            lock (mainSync)
            {
                frameBufferManager.Dispose();
                ShaderManager.Dispose();
                ModelManager.Dispose();
                TexManager.Dispose();
                GContext.Dispose();
            }
        }

        public int GetScreenWidth()
        {
            lock (mainSync)
            {
                return screenInfo.Width;
            }
        }

        public int GetScreenHeight()
        {
            lock (mainSync)
            {
                return screenInfo.Height;
            }
        }

        /// <summary>
        /// Creates an offscreen target. A renderable texture goes into the texture table under
        /// texName, so materials naming texName sample whatever was drawn into it. A framebuffer
        /// with a matching depth-stencil buffer goes into the framebuffer table under name. If name
        /// already exists, the method returns at once and creates nothing.
        /// </summary>
        public void AddFrameBuffer(string name, string texName, int width, int height)
        {
            lock (mainSync)
            {
                if(frameBufferManager.ContainsKey(name)){return;}

                TexInfo ti = new TexInfo();
                ti.FilePath = "";
                // Without mipmaps LevelCount is 1, so the loop fills only the full-size level,
                // with a fixed opaque color that shows until the first draw into it.
                ti.Tex = new Texture2D(width, height, false, PixelFormat.Rgba, PixelBufferOption.Renderable);
                for (int i = 0; i < ti.Tex.LevelCount; i++)
                {
                    int widthInLevel  = ti.Tex.GetMipmapWidth(i);
                    int heightInLevel = ti.Tex.GetMipmapHeight(i);
                    List<byte> buff = new List<byte>();
                    for (int x = 0; x < widthInLevel; x++)
                    {
                        for (int y = 0; y < heightInLevel; y++)
                        {
                            buff.Add(0x00);
                            buff.Add(0x00);
                            buff.Add(0xff);
                            buff.Add(0xff);
                        }
                    }
                    ti.Tex.SetPixels(i, buff.ToArray());
                }

                TexManager.Add(texName, ti);

                //FrameBuffer
                FrameBufferInfo fbi = new FrameBufferInfo();
                fbi.Name   = name;
                fbi.Width  = width;
                fbi.Height = height;
                // Level 0 of the texture becomes the color target, so drawing into this
                // framebuffer writes straight into the texture registered under texName.
                fbi.Target = new RenderTarget(ti.Tex, 0);
                fbi.Buffer = new FrameBuffer();
                fbi.Buffer.SetColorTarget(fbi.Target);
                // Gives the offscreen target its own depth and stencil buffer of the same size, so
                // depth testing works there.
                fbi.Depth = new DepthBuffer(width, height, PixelFormat.Depth24Stencil8);
                fbi.Buffer.SetDepthTarget(fbi.Depth);

                frameBufferManager.Add(name, fbi);
            }
        }
     
        /// <summary>
        /// Loads the shader at once, unlike models, from a path under /Application/shaders/. If the
        /// name is already registered, the first shader is kept and this path is ignored.
        /// </summary>
        public void AddAndLoadShader(string name, string filePath)
        {
            lock (mainSync)
            {
                if(ShaderManager.ContainsKey(name)){return;}
                ShaderUnit shaderUnit = new ShaderUnit();
                shaderUnit.FilePath = "/Application/shaders/" + filePath;
                shaderUnit.Load();
                ShaderManager.Add(name, shaderUnit);
            }
        }

        /// <summary>
        /// Registers an entry that copies the source type and parameters; the model itself is built
        /// later by UpdateLoad. A duplicate name is ignored and does not set loadRequested.
        /// </summary>
        public void AddModelEntryToLoadByInfo(string name, ModelInfo modelInfo)
        {
            lock (mainSync)
            {
                if(ModelManager.ContainsKey(name)){return;}

                loadRequested               = true;
                ModelEntry modelEntryToLoad = new ModelEntry();
                modelEntryToLoad.SourceType = modelInfo.SourceType;
                modelEntryToLoad.MqoParam   = modelInfo.MqoParam;
                modelEntryToLoad.SprParam   = modelInfo.SprParam;
                ModelManager.Add(name, modelEntryToLoad);
            }
        }

        /// <summary>
        /// Together with GetModelLoadCount this gives load progress, e.g. 3 entries with 1 built
        /// reads 1 of 3. The built count rises by at most one per UpdateLoad call.
        /// </summary>
        public int GetModelLoadCountMax()
        {
            lock (mainSync)
            {
                return ModelManager.Keys.Count;
            }
        }

        public int GetModelLoadCount()
        {
            lock (mainSync)
            {
                int r = 0;
                foreach(var me in ModelManager.Values)
                {
                    if(me.Model != null) r++;
                }
                return r;
            }
        }

        /// <summary>
        /// Clearing drawRequested here stops Render from taking a list that is still being built.
        /// </summary>
        public void BeginDrawRequest()
        {
            lock (drawRequestSync)
            {
                drawRequested = false;
                renderRequest.Clear();
            }
        }

        /// <summary>
        /// Groups are drawn in the order they are added.
        /// </summary>
        public void AddRequestGroup(RequestGroup requestGroup)
        {
            lock (drawRequestSync)
            {
                renderRequest.Add(requestGroup);
            }
        }

        public void EndDrawRequest()
        {
            lock (drawRequestSync)
            {
                drawRequested = true;
            }
        }

        /// <summary>
        /// Each call builds at most one model, then loads every registered texture that is still
        /// missing. With 3 pending models the flag clears on the 4th call, the first to find none
        /// left.
        /// </summary>
        public void UpdateLoad()
        {
            lock (mainSync)
            {
                if (loadRequested)
                {
                    updateModelLoad();
                    loadAllTex();
                }
            }
        }

        /// <summary>
        /// rendered is true only when a complete request was drawn. With no new request nothing
        /// is drawn and the flag stays false.
        /// </summary>
        public void Render(out bool rendered)
        {
            // The whole frame is drawn under mainSync, so loading and resource calls wait until it
            // ends.
            lock (mainSync)
            {
                rendered = false;

                //-- Request 取得
                RenderRequest r = null;
                // Takes the finished request and puts a fresh one in its place, so the game can
                // build the next frame while this one draws. The flag is cleared either way, so
                // the same request is never drawn twice.
                lock (drawRequestSync)
                {
                    if(drawRequested)                    {
                        r             = renderRequest;
                        renderRequest = new RenderRequest();
                    }
                    drawRequested = false;
                }
                if(r == null) return;
                // Resetting the texture cache each frame means every unit's first texture is bound
                // again.
                lastTexture.Clear();

                //-- 基本ステート
                //-- 画面のクリア
                GContext.SetViewport(0, 0, GContext.Screen.Width, GContext.Screen.Height);
                GContext.SetClearColor(0.0f, 0.0f, 0.0f, 0.0f);
                GContext.Enable(EnableMode.DepthTest);
                GContext.SetDepthFunc(DepthFuncMode.LEqual, true);
                GContext.SetClearDepth(1.0f);
                // The previous frame may have left an offscreen buffer bound, so the screen is
                // bound before it is cleared.
                GContext.SetFrameBuffer(null);
                GContext.Clear();

                GContext.Enable(EnableMode.CullFace);
                GContext.SetCullFace(CullFaceMode.None, CullFaceDirection.Ccw);

                //-- レンダリング先の設定の切り替え
                foreach(RequestGroup x in r.RequestGroups)
                {
                    // An empty target name draws to the screen with a full-screen viewport. Any
                    // other name must be a framebuffer added by AddFrameBuffer.
                    if(x.RenderTargetName == "")
                    {
                        GContext.SetFrameBuffer(null); // オフスクリーンバッファを指定しない場合はバーチャルスクリーン上で描画を行う
                        GContext.SetViewport(0, 0, GContext.Screen.Width, GContext.Screen.Height);
                    }
                    else
                    {
                        GContext.SetFrameBuffer(frameBufferManager[x.RenderTargetName].Buffer);
                        // The viewport is a fraction of the target's size, e.g. a 256-wide target
                        // with PosX 0.5 and Width 0.5 gives x 128 and width 128. The int casts
                        // truncate.
                        GContext.SetViewport(
                        (int)(frameBufferManager[x.RenderTargetName].Width  * x.ViewportRatio.PosX),
                        (int)(frameBufferManager[x.RenderTargetName].Height * x.ViewportRatio.PosY),
                        (int)(frameBufferManager[x.RenderTargetName].Width  * x.ViewportRatio.Width),
                        (int)(frameBufferManager[x.RenderTargetName].Height * x.ViewportRatio.Height)
                        );
                    }

                    // The two flags choose the clear. Both set clears with no mask after setting
                    // the group's color; color only keeps depth; depth only keeps color and leaves
                    // the clear color unchanged; neither skips clearing.
                    if(      true  == x.ClearColorBeforeDraw && true  == x.ClearDepthBeforeDraw) 
                    {
                        GContext.SetClearColor(x.ClearColor);
                        GContext.Clear();
                    }
                    else if( true  == x.ClearColorBeforeDraw && false == x.ClearDepthBeforeDraw) 
                    {
                        GContext.SetClearColor(x.ClearColor);
                        GContext.Clear(ClearMask.Color);
                    }
                    else if( false == x.ClearColorBeforeDraw && true  == x.ClearDepthBeforeDraw) 
                    {
                        GContext.Clear(ClearMask.Depth);
                    } 

                    //-- シェーダー切り替え
                    GContext.SetShaderProgram(ShaderManager[x.ShaderName].SProgram);

                    //-- ブレンドモード
                    if(x.BlendMode == BlendMode.None)
                    {
                        GContext.Disable(EnableMode.Blend);
                    }

                    // Alpha blends by source alpha over the destination. Add scales the source by
                    // its alpha and adds it to what is already there. A value matching none of the
                    // three cases keeps the previous group's blend state.
                    if(x.BlendMode == BlendMode.Alpha)
                    {
                        GContext.Enable(EnableMode.Blend);
                        GContext.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha);
                    }
                    if(x.BlendMode == BlendMode.Add)
                    {
                        GContext.Enable(EnableMode.Blend);
                        GContext.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.One);
                    }

                    // WriteDepth only decides whether passing fragments update depth. With the
                    // test off, the function is set to Never and writes are turned off.
                    if(x.EnableDepthTest == true)
                    {
                        GContext.Enable(EnableMode.DepthTest);
                        GContext.SetDepthFunc(DepthFuncMode.LEqual, x.WriteDepth);
                    }
                    else
                    {
                        GContext.Disable(EnableMode.DepthTest);
                        GContext.SetDepthFunc(DepthFuncMode.Never, false);
                    }



                    //-- ModelRequest のレンダリング
                    foreach(ModelRequest y in x.ModelRequest)
                    {
                        //モデルがロードされていない場合はスキップ
                        if(!ModelManager.ContainsKey(y.ModelName)){continue;}
                        // Entries whose model is not built yet are skipped, so requests can name
                        // models that are still loading.
                        PolyModel model = ModelManager[y.ModelName].Model;
                        if(model == null){continue;}

                        //ビュー領域内にあるかカリング
                        if(y.Uniforms.ContainsKey(UniformName.WVP))
                        {
                            // Bounding-box culling projects the 8 corners of MinPos–MaxPos with
                            // the request's matrix. The model is skipped when all corners lie
                            // beyond the same clip-space face on any axis, with a 0.01 margin.
                            // Without a WVP entry nothing is culled.
                            Matrix4 simpleWvp = (Matrix4)y.Uniforms[UniformName.WVP];
                            bool xIsAnyRight  = false;
                            bool xIsAnyLeft   = false;
                            bool yIsAnyUp     = false;
                            bool yIsAnyDown   = false;
                            bool zIsAnyNear   = false;
                            bool zIsAnyFar    = false;

                            for(int i = 0; i < 8; i++)
                            {
                                Vector3 t = model.MinPos;

                                // The bits of i choose Max over Min per axis: bit 0 for X, bit 1
                                // for Y, bit 2 for Z, e.g. i = 5 gives (MaxX, MinY, MaxZ).
                                if(   i == 1 || i == 3 || i == 5 || i == 7) t.X =  model.MaxPos.X;
                                if(   i == 2 || i == 3 || i == 6 || i == 7) t.Y =  model.MaxPos.Y;
                                if(   i == 4 || i == 5 || i == 6 || i == 7) t.Z =  model.MaxPos.Z;

                                Vector3 pos = simpleWvp.TransformProjection(t);

                                // Each flag records that some corner is on the inner side of one
                                // face, e.g. xIsAnyRight means some corner has X above -1.01. If a
                                // flag stays false, every corner lies beyond that face.
                                if(pos.X > -1.01f) xIsAnyRight = true;
                                if(pos.X <  1.01f) xIsAnyLeft  = true;
                                if(pos.Y > -1.01f) yIsAnyUp    = true;
                                if(pos.Y <  1.01f) yIsAnyDown  = true;
                                if(pos.Z > -1.01f) zIsAnyFar   = true;
                                if(pos.Z <  1.01f) zIsAnyNear  = true;
                            }

                            if(!xIsAnyRight || !xIsAnyLeft) {continue;}
                            if(!yIsAnyUp   || !yIsAnyDown)  {continue;}
                            if(!zIsAnyFar  || !zIsAnyNear)  {continue;}
                        }
                        
                        //---- Attribute バインディング
                        //バッファがして梓えた Attribute に Bind する
                        foreach(Gra.Attribute att in ShaderManager[x.ShaderName].Attributes)
                        {
                            // Each shader attribute is bound to the model's vertex stream of the
                            // same name. Attributes the model lacks are left unbound.
                            int attribIndex = model.VDefSet.GetAttributeNumber(att.Name);
                            if(attribIndex < 0) {continue;}
                            ShaderManager[x.ShaderName].SProgram.SetAttributeBinding(attribIndex, att.Name);
                        }
 
                        //---- Uniform バインド
                        //関連する Uniform パラメータを Bind
                        foreach(Uniform uni in ShaderManager[x.ShaderName].Uniforms)
                        {
                            // Only uniforms present in the request are set; any others keep
                            // whatever value the program last had.
                            if(!y.Uniforms.ContainsKey(uni.Name)) {continue;}
                            
                            // The value is cast to the type the shader declares, so the request
                            // must hold e.g. a Matrix4 for a Float4x4 uniform or the cast throws.
                            // Uniforms of any other type are not set.
                            if(uni.AType == ShaderUniformType.Float4x4)
                            {
                                Matrix4 value = (Matrix4)y.Uniforms[uni.Name];
                                ShaderManager[x.ShaderName].SProgram.SetUniformValue(uni.Index, ref value);
                            
                            }
                            if(uni.AType == ShaderUniformType.Float4)
                            {
                                Vector4 value = (Vector4)y.Uniforms[uni.Name];
                                ShaderManager[x.ShaderName].SProgram.SetUniformValue(uni.Index, ref value);
                            }
                            if(uni.AType == ShaderUniformType.Float3)
                            {
                                Vector3 value = (Vector3)y.Uniforms[uni.Name];
                                ShaderManager[x.ShaderName].SProgram.SetUniformValue(uni.Index, ref value);
                            }
                            if(uni.AType == ShaderUniformType.Float2)
                            {
                                Vector2 value = (Vector2)y.Uniforms[uni.Name];
                                ShaderManager[x.ShaderName].SProgram.SetUniformValue(uni.Index, ref value);
                            }
                            if(uni.AType == ShaderUniformType.Float)
                            {
                                float value = (float)y.Uniforms[uni.Name];
                                ShaderManager[x.ShaderName].SProgram.SetUniformValue(uni.Index, value);
                            }
                        }

                        //---- 描画
                        GContext.SetVertexBuffer(0, model.VBuffer);
                        // All parts share the one vertex buffer; each part draws its own range,
                        // VCount vertices from Start.
                        foreach(ModelPart p in model.Part)
                        {
                            //Color Tex
                            foreach(Uniform uni in ShaderManager[x.ShaderName].Uniforms)
                            {
                                // Only uniforms with a texture unit are used here. For each one,
                                // the model's texture definitions with the same uniform name
                                // select which of the part's material textures goes on that unit.
                                if(uni.TexNo < 0)
                                {
                                    continue;
                                }
                                foreach(ModelTexDef td in model.TexDefSet.ModelTexDefs)
                                {
                                    if(!(uni.TexNo >= 0 && uni.Name == td.UniVarName))
                                    {
                                        continue;
                                    }
                                    string texName = p.Material.TexName[td.UniVarName];
                                    if(!TexManager.ContainsKey(texName)) texName = BlackTexName;//見つからないやつは黒で塗る
                                    Texture2D tex  = TexManager[texName].Tex;
                                    // A registered texture whose file is not loaded yet has no
                                    // Tex, so it is skipped and the unit keeps its previous
                                    // texture.
                                    if(tex == null)
                                    {
                                        continue;
                                    }
                                    // The cache tracks the name last bound on each unit.
                                    if(lastTexture.ContainsKey(uni.TexNo) && lastTexture[uni.TexNo] == texName)
                                    {
                                        continue;
                                    }
                                    GContext.SetTexture(uni.TexNo, tex);
                                    lastTexture[uni.TexNo] = texName;
                                }
                            }
                            
                            GContext.DrawArrays(DrawMode.Triangles, p.Start, p.VCount);
                        }
                    }
                }
                
                // Reached once every group has been processed, even if no model was actually
                // drawn.
                rendered = true;
            }
        }

        /// <summary>
        /// Takes mainSync, so the swap cannot happen in the middle of Render.
        /// </summary>
        public void SwapBuffers()
        {
            lock (mainSync)
            {
                GContext.SwapBuffers();
            }
        }

        /// <summary>
        /// Builds only the first unbuilt model and stops, which keeps each call short.
        /// loadRequested is cleared only by a pass that finds nothing left to build.
        /// </summary>
        private void updateModelLoad()
        {
            bool allLoaded = true;
            foreach(ModelEntry me in ModelManager.Values)
            {
                if(me.Model == null)
                {
                    me.Load();  
                    // Registers each named texture once, by name, to be loaded by loadAllTex. The
                    // first path seen for a name wins.
                    foreach(ModelPart mp in me.Model.Part)
                    {
                        foreach(string key in mp.Material.TexName.Keys)
                        {
                            string name = mp.Material.TexName[key];
                            string path = mp.Material.TexPath[key];
                            // Empty names mean the slot has no texture, so they are not
                            // registered.
                            if(name != "" && !TexManager.ContainsKey(name))
                            {
                                TexInfo ti  = new TexInfo();
                                ti.FilePath = path;
                                TexManager.Add(name, ti);
                            }
                        }
                    }
                    allLoaded = false;
                    break;
                }
            }
            if(allLoaded){loadRequested = false;}
        }

        private void loadAllModel()
        {
            foreach(ModelEntry me in ModelManager.Values)
            {
                me.Load();  
                foreach(ModelPart mp in me.Model.Part)
                {
                    foreach(string key in mp.Material.TexName.Keys)
                    {
                        string name = mp.Material.TexName[key];
                        string path = mp.Material.TexPath[key];
                        if(name != "" && !TexManager.ContainsKey(name))
                        {
                            TexInfo ti  = new TexInfo();
                            ti.FilePath = path;
                            TexManager.Add(name, ti);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Calls Load on every texture. Entries that are already loaded, or were created in code
        /// with an empty path, are left as they are.
        /// </summary>
        private void loadAllTex()
        {
            foreach(TexInfo ti in TexManager.Values)
            {
                ti.Load();
            }
        }
    }
}
