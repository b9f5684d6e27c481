/*
 * Data types describing what to draw; they carry settings only and do no drawing themselves.
 * RenderRequest holds an ordered list of RequestGroups. Each group names a shader and a render
 * target, and gives a viewport, depth, clear and blend settings, plus its ModelRequests. A
 * ModelRequest is a model name with uniform values keyed by name.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;
using Rat.Gra;


using COL = Sce.PlayStation.Core.Graphics.Color;

namespace Rat
{
	public class ModelRequest
	{
		public string ModelName = null;
		/// <summary>
		/// The constructor arguments (4 here, 20 and 10 below) only set initial capacity; the lists
		/// still grow as needed.
		/// </summary>
		public Dictionary< string, object > Uniforms = new Dictionary< string, object > (4);
	}
	public class ViewportRatio
	{
		/// <summary>
		/// Defaults of 0, 0, 1, 1 span the whole target.
		/// </summary>
		public float PosX = 0.0f;
		public float PosY = 0.0f;
		public float Width = 1.0f;
		public float Height = 1.0f;
	}
	public class RequestGroup
	{
		public string ShaderName;
		public string RenderTargetName;

		public ViewportRatio ViewportRatio = new ViewportRatio();  // 以前のViweportを踏襲したい場合のために、そそれを参照可能にしておく

		public bool EnableDepthTest;
		public bool WriteDepth;
		public bool ClearColorBeforeDraw;
		public bool ClearDepthBeforeDraw;
		public Vector4 ClearColor = new Vector4 (0f, 0f, 0f, 0f);
		public BlendMode BlendMode;
		public List<ModelRequest> ModelRequest = new List<ModelRequest> (20);

		/// <summary>
		/// Defaults are an empty render target name, depth test and depth write on, no clearing and
		/// no blending.
		/// </summary>
		public RequestGroup(){
			RenderTargetName = "";
			EnableDepthTest = true;
			WriteDepth = true;
			ClearColorBeforeDraw = false;
			ClearDepthBeforeDraw = false;
			BlendMode = Rat.BlendMode.None;
		}

	}
	public class RenderRequest
	{
		List<RequestGroup> m_requestGroup;
		public List<RequestGroup> RequestGroups	{ get { return m_requestGroup;} set { m_requestGroup = value;} }

		public RenderRequest(){
			RequestGroups = new List<RequestGroup> (10);
		}

		public void Add( RequestGroup src )
		{
			RequestGroups.Add (src);
		}

		public void Clear()
		{
			RequestGroups.Clear ();
		}
	}
}
