/*
 * Turns model source data into GPU vertex buffers. There are two sources: a Metaseq document read
 * through MqoStock, or a list of sprite rectangles. ModelEntry keeps the source parameters; its
 * Load builds one PolyModel the first time it is called and copies that model's bounding box.
 * PolyModel fills parallel float lists for position, UV and colour, plus normals for documents. It
 * widens MaxPos/MinPos with every vertex and records ModelParts as vertex ranges, each with
 * texture names keyed by uniform name. Each list then goes into the VertexBuffer stream whose
 * index matches that attribute's position in VDefSet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Rat.Metaseq;
using Rat;
using Rat.Gra;

namespace Rat.Gra
{
	/// <summary>
	/// Input for the document path: FilePath is combined with the model data directory, LocalName
	/// selects objects whose '#'-prefixed name matches it, and Scale multiplies every coordinate.
	/// </summary>
	public class MqoLoadParam
	{
		public string Name = "";
		public string FilePath = "";
		public string LocalName = "";
		public float Scale = 1.0f;
	}
	/// <summary>
	/// One sprite quad: Pos0 and PosWH give its position and size, and Depth becomes the z of all
	/// six vertices; the UV fields are in texels and are divided by SpriteLoadParam.UVSize.
	/// </summary>
	public class SpriteRect
	{
		public float Depth = 0.0f;
		public Vector2 UVTopLeft = new Vector2 (); // in dot
		public Vector2 UVWH = new Vector2 (); // in dot
		public Vector2 Pos0 = new Vector2 ();
		public Vector2 PosWH = new Vector2 ();
	}
	public class SpriteLoadParam
	{
		/// <summary>
		/// Divisor that turns texel coordinates into 0..1 UVs; for example, UVTopLeft.X = 64 with
		/// UVSize = 256 gives u = 0.25.
		/// </summary>
		public float UVSize;
		public string Name = "";
		public string TexName = "";
		public string TexPath = "";
		public List<SpriteRect> Rect = new List<SpriteRect> ();
	}

	public class ModelInfo
	{
		/// <summary>
		/// Chooses which of MqoParam or SprParam ModelEntry.Load reads; the other may stay null.
		/// </summary>
		public ModelSourceType SourceType = ModelSourceType.MqoFilePath;
		public MqoLoadParam MqoParam;
		public SpriteLoadParam SprParam;
	}

	public class ModelEntry : ModelInfo, IDisposable
	{
		public PolyModel Model				{ get; set; }
		public Vector3 MaxPos = new Vector3 ();
		public Vector3 MinPos = new Vector3 ();

		public void Dispose()
		{
			if( Model != null ){
				Model.Dispose();
				Model = null;
			}
		}

		/// <summary>
		/// The Model == null checks mean a second call reuses the existing model instead of
		/// building another; only the bounds copy runs again.
		/// </summary>
		public void Load()
		{
			if( SourceType == ModelSourceType.MqoFilePath && Model==null && MqoParam.FilePath!=null ){
				Model = new PolyModel();
				Model.LoadFromMqoFile( MqoParam.FilePath, MqoParam.LocalName, MqoParam.Scale );
			}
			if( SourceType == ModelSourceType.SpriteParam && Model==null ){
				Model = new PolyModel();
				Model.MakeSpriteFromParam( SprParam, VDefSetType.PosUv );
			}

			// Copies the bounds so callers can read the extent without going through Model.
			MaxPos = Model.MaxPos;
			MinPos = Model.MinPos;
		}
	}

	public class Material
	{
		Dictionary< string, string > m_texName;
		public Dictionary< string, string > TexName	{ get { return m_texName;} set { m_texName = value;} }
		Dictionary< string, string > m_texPath;
		public Dictionary< string, string > TexPath		{ get { return m_texPath;} set { m_texPath = value;} }

		public string SpecTexName = null;
		public string SpecTexPath = null;

		public Material(){
			TexName = new Dictionary< string, string >();
			TexPath = new Dictionary<string,string>();

			SpecTexName = null;
			SpecTexPath = null;
		}

	}
	public class ModelPart
	{
		int m_start;
		public int Start	{ get { return m_start;} set { m_start = value;} }
		int m_vCount;
		public int VCount	{ get { return m_vCount;} set { m_vCount = value;} }
		Material m_material = null;
		public Material Material	{ get { return m_material;} set { m_material = value;} }

		public ModelPart()
		{
			// -1 marks a part whose range has not been set yet; both builders overwrite these
			// values.
			Start = -1;
			VCount = -1;
			Material=new Material();
		}
	}

	public class ModelVDef
	{
		public string AttVarName = null;
		public VertexFormat VFormat = VertexFormat.Float3;

		public ModelVDef(string attVarName, VertexFormat vFormat)
		{
			AttVarName = attVarName;
			VFormat = vFormat;
		}
	}
	public class ModelVDefSet
	{
		public List<ModelVDef> ModelVDefs;
		public ModelVDefSet() {
			ModelVDefs = new List<ModelVDef>();
		}
		/// <summary>
		/// Position and UV are always streams 0 and 1. PosUvCol adds colour as stream 2, and
		/// PosUvColN adds colour then normal as streams 2 and 3. PosUv keeps only the first two.
		/// The list order fixes each attribute's stream index in the vertex buffer.
		/// </summary>
		public ModelVDefSet( VDefSetType setType ){
			ModelVDefs = new List<ModelVDef>();
			ModelVDefs.Add( new ModelVDef(AttName.a_Position,VertexFormat.Float3) );
			ModelVDefs.Add( new ModelVDef(AttName.a_TexCoord,VertexFormat.Float2) );
			if( setType == VDefSetType.PosUvCol ){
				ModelVDefs.Add( new ModelVDef(AttName.a_Color,VertexFormat.Float4) );
			}
			if( setType == VDefSetType.PosUvColN ){
				ModelVDefs.Add( new ModelVDef(AttName.a_Color,VertexFormat.Float4) );
				ModelVDefs.Add( new ModelVDef(AttName.a_Normal,VertexFormat.Float3) );
			}
		}
		public VertexFormat[] GetVertexFormats()
		{
			// Keeps the ModelVDefs order, so format i describes the stream that SetVertices(i, …)
			// fills.
			List<VertexFormat> rt = new List<VertexFormat>();
			foreach (ModelVDef vdef in ModelVDefs){
				rt.Add( vdef.VFormat );
			}
			return rt.ToArray();
		}
		// 渡されたattributeの変数名が何番目かを帰す
		public int GetAttributeNumber( string attributeName ){
			// The first matching entry wins, and -1 means the name is not in the set.
			int no = 0;
			foreach (ModelVDef vdef in ModelVDefs){
				if( vdef.AttVarName == attributeName ) return no;
				no++;
			}
			return -1;
		}

	}

	public class ModelTexDef {
		public string UniVarName = null;

		public ModelTexDef( string uniVarName ){
			UniVarName = uniVarName;
		}
	}
	public class ModelTexDefSet {
		public List<ModelTexDef> ModelTexDefs;
		public ModelTexDefSet() {
			ModelTexDefs = new List<ModelTexDef>();
		}

		// 渡されたuniVararの変数名が何番目かを帰す
		public int GetTexNumber( string uniformVarName ){
			// Counts position in the list the same way, returning the first match or -1.
			int no = 0;
			foreach (ModelTexDef tdef in ModelTexDefs){
				if( tdef.UniVarName == uniformVarName ) return no;
				no++;
			}
			return -1;
		}
	}

	public class PolyModel : IDisposable
	{
		public ModelVDefSet VDefSet;
		public ModelTexDefSet TexDefSet;

		int m_vCount;
		public int VCount			{ get { return m_vCount;} set{ m_vCount = value;} }
		VertexBuffer m_vBuffer;
		public VertexBuffer VBuffer	{ get { return m_vBuffer;} set{ m_vBuffer = value;} }
		List<ModelPart> m_part;
		public List<ModelPart> Part	{ get { return m_part;} set { m_part = value;} }
		public Vector3 MaxPos = new Vector3();
		public Vector3 MinPos = new Vector3();

		//============================================================
		
		public PolyModel()
		{
			VDefSet = new ModelVDefSet( VDefSetType.PosUv );
			TexDefSet = new ModelTexDefSet();
			TexDefSet.ModelTexDefs.Add( new ModelTexDef(UniformName.ColorTex) );

			VCount = 0;
			VBuffer = null;
			Part = null;



			// The bounds start inverted so the first vertex sets both corners; with no vertices
			// they stay at these extremes.
			MaxPos = new Vector3 (float.MinValue, float.MinValue, float.MinValue);
			MinPos = new Vector3 (float.MaxValue, float.MaxValue, float.MaxValue);


		}

		//============================================================
		
		public void Dispose()
		{
			// Only the vertex buffer holds a native resource; dropping Part just releases the
			// range list.
			if( VBuffer != null ){
				VBuffer.Dispose();
				VBuffer = null;
			}
			Part = null;
		}

		//============================================================

		public void MakeSpriteFromParam( SpriteLoadParam param, VDefSetType vAttributeSetType)
	
		{
			// The vertex layout comes from the caller, which decides which of the lists below are
			// uploaded.
			VDefSet = new ModelVDefSet( vAttributeSetType );


			Part = new List<ModelPart>();

			// A single part covers every sprite, starting at vertex 0 with six vertices per
			// rectangle.
			ModelPart part = new ModelPart();
			part.Material = new Material();
			part.Material.TexName.Add( UniformName.ColorTex, param.TexName );
			part.Material.TexPath.Add( UniformName.ColorTex, param.TexPath );
			part.Material.SpecTexName = "";
			part.Material.SpecTexPath = "";
			part.Start = 0;
			part.VCount = 6*param.Rect.Count;
			Part.Add (part);

			List<float> pos = new List<float> ();
			List<float> uvw = new List<float> ();
			List<float> col = new List<float> ();
			for(int i=0;i<param.Rect.Count;i++){
				// Top is the larger y: Pos0 = (10, 20) and PosWH = (30, 40) give l = 10, r = 40, b
				// = 20, t = 60.
				float l = param.Rect [i].Pos0.X;
				float r = param.Rect [i].Pos0.X + param.Rect [i].PosWH.X;
				float t = param.Rect [i].Pos0.Y + param.Rect [i].PosWH.Y;
				float b = param.Rect [i].Pos0.Y;
				// depth
				float df = param.Rect[i].Depth;
				// Two triangles per rectangle, (l,t)(l,b)(r,b) and (l,t)(r,b)(r,t), so the vertex
				// order here must match the UV order below.
				pos.Add (l);
				pos.Add (t);
				pos.Add (df);
				pos.Add (l);
				pos.Add (b);
				pos.Add (df);
				pos.Add (r);
				pos.Add (b);
				pos.Add (df);
				pos.Add (l);
				pos.Add (t);
				pos.Add (df);
				pos.Add (r);
				pos.Add (b);
				pos.Add (df);
				pos.Add (r);
				pos.Add (t);
				pos.Add (df);
				// Walks back over the six vertices just appended; j = 0 is the last vertex, and
				// each step moves three floats earlier.
				for (int j = 0; j < 6; j++){
					MaxPos.X = Math.Max(MaxPos.X, pos[pos.Count - 3 - 3*j]);
					MaxPos.Y = Math.Max(MaxPos.Y, pos[pos.Count - 2 - 3*j]);
					MaxPos.Z = Math.Max(MaxPos.Z, pos[pos.Count - 1 - 3*j]);
					MinPos.X = Math.Min(MinPos.X, pos[pos.Count - 3 - 3*j]);
					MinPos.Y = Math.Min(MinPos.Y, pos[pos.Count - 2 - 3*j]);
					MinPos.Z = Math.Min(MinPos.Z, pos[pos.Count - 1 - 3*j]);
				}

				// In texture space v grows downward from UVTopLeft, so position top t pairs with
				// t2. Example: UVTopLeft = (64, 0), UVWH = (32, 32), UVSize = 256 gives l2 = 0.25,
				// t2 = 0, r2 = 0.375, b2 = 0.125.
				float l2 = param.Rect [i].UVTopLeft.X/param.UVSize;
				float t2 = param.Rect [i].UVTopLeft.Y/param.UVSize;
				float r2 = param.Rect [i].UVTopLeft.X/param.UVSize + param.Rect [i].UVWH.X/param.UVSize;
				float b2 = param.Rect [i].UVTopLeft.Y/param.UVSize + param.Rect [i].UVWH.Y/param.UVSize;
				uvw.Add (l2);
				uvw.Add (t2);
				uvw.Add (l2);
				uvw.Add (b2);
				uvw.Add (r2);
				uvw.Add (b2);
				uvw.Add (l2);
				uvw.Add (t2);
				uvw.Add (r2);
				uvw.Add (b2);
				uvw.Add (r2);
				uvw.Add (t2);
				// Each vertex gets constant grey with alpha 1; this list is uploaded only when the
				// layout has a colour attribute, which PosUv does not.
				col.Add(0.5f);
				col.Add(0.5f);
				col.Add(0.5f);
				col.Add(1.0f);
				col.Add(0.5f);
				col.Add(0.5f);
				col.Add(0.5f);
				col.Add(1.0f);
				col.Add(0.5f);
				col.Add(0.5f);
				col.Add(0.5f);
				col.Add(1.0f);
				col.Add(0.5f);
				col.Add(0.5f);
				col.Add(0.5f);
				col.Add(1.0f);
				col.Add(0.5f);
				col.Add(0.5f);
				col.Add(0.5f);
				col.Add(1.0f);
				col.Add(0.5f);
				col.Add(0.5f);
				col.Add(0.5f);
				col.Add(1.0f);
			}
			VCount = 6*param.Rect.Count;

			VBuffer = new VertexBuffer ( VCount, VDefSet.GetVertexFormats() );
			// Each list goes to the stream whose attribute name matches; lists with no matching
			// attribute are left out.
			for(int i=0;i<VDefSet.ModelVDefs.Count;i++){
				ModelVDef vdef = VDefSet.ModelVDefs[i];
				if( vdef.AttVarName == AttName.a_Position )	VBuffer.SetVertices( i, pos.ToArray() );
				if( vdef.AttVarName == AttName.a_TexCoord )	VBuffer.SetVertices( i, uvw.ToArray() );
				if( vdef.AttVarName == AttName.a_Color )	VBuffer.SetVertices( i, col.ToArray() );
			}
		}

		//============================================================

		public void LoadFromMqoFile( string filePath, string localName, float scale)
	
		{
			// Documents always use all four attributes in the order position, UV, colour, normal,
			// so stream indices are 0 to 3.
			VDefSet = new ModelVDefSet ();
			VDefSet.ModelVDefs = new List<ModelVDef>();
			VDefSet.ModelVDefs.Add( new ModelVDef(AttName.a_Position,VertexFormat.Float3) );
			VDefSet.ModelVDefs.Add( new ModelVDef(AttName.a_TexCoord,VertexFormat.Float2) );
			VDefSet.ModelVDefs.Add( new ModelVDef(AttName.a_Color,VertexFormat.Float4) );
			VDefSet.ModelVDefs.Add( new ModelVDef(AttName.a_Normal,VertexFormat.Float3) );


			// Parts from a document carry two textures, a colour map and a spec map, stored under
			// these uniform names.
			TexDefSet = new ModelTexDefSet();
			TexDefSet.ModelTexDefs.Add( new ModelTexDef(UniformName.ColorTex) );
			TexDefSet.ModelTexDefs.Add( new ModelTexDef(UniformName.SpecMap) );

			Part = new List< ModelPart >();

			string path = System.IO.Path.Combine( "/Application/data/model/", filePath );
			Document doc = MqoStock.Get( path );

			List<float> pos = new List<float> ();
			List<float> uvw = new List<float> ();
			List<float> col = new List<float> ();
			List<float> nol = new List<float> ();
			Dictionary<Vector3, List<Tuple<Vector3, int>>> normMap = new Dictionary<Vector3, List<Tuple<Vector3, int>>>();

			int createdVertexIndex = 0;
			// With the loops nested material, then side, then object, each (material, side,
			// object) group produces a contiguous run of vertices. Every run that is not empty
			// becomes one ModelPart.
			for( int mat_no=0; mat_no<doc.Materials.Count; mat_no++ ){		// region ごとに作る
				for( int side=0; side<2; side++ ){   // mirror
					for(int i=0;i<doc.Objects.Count;i++){
						// Marks where this group's vertices begin; if nothing is added, no part is
						// made.
						int endingVertexIndex = createdVertexIndex;
					

						MqObj mobj = doc.Objects[i];

						string objLocalName = "";
						// Objects whose names start with '#' get a local name; Trim strips '#'
						// from both ends, so "#arm" becomes "arm". Other objects keep "", so an
						// empty localName selects only unprefixed objects.
						if( mobj.Name.Length > 0 && mobj.Name[0] == '#' ){
							objLocalName = mobj.Name.Trim( new char[]{ '#' } );
						}

						// ローカル名の判定
						bool isTarget = true;
						if( objLocalName != localName ) isTarget = false;

						// 参照されてないもの
						if( mobj.Mirror == 0 && side == 1 ) isTarget = false;
						if( mobj.Visible == 0 ) isTarget = false;
						if (!mobj.UsedMaterialIndex.Contains (mat_no)) isTarget = false;
						if( isTarget ){
							foreach (Metaseq.Face face in mobj.Faces) {
								// A line (two vertices) has no triangle to draw.
								if (face.MaterialIndex != mat_no || face.VCount < 3) {
									continue;
								}
								// The mirrored copy negates x, which flips handedness, so it keeps
								// corners in order 0,1,2 while the normal pass reverses them to
								// 2,1,0. Both copies therefore end up with the same facing.
								if (side == 1) {
									// 左手系（頂点順とUVの問題を解決するための左手系置き換え）
									makeVArray (pos, uvw, col, mobj, face, 0, scale, -1);
									makeVArray (pos, uvw, col, mobj, face, 1, scale, -1);
									makeVArray (pos, uvw, col, mobj, face, 2, scale, -1);

								} else {
									// 右手系
									makeVArray (pos, uvw, col, mobj, face, 2, scale, +1);
									makeVArray (pos, uvw, col, mobj, face, 1, scale, +1);
									makeVArray (pos, uvw, col, mobj, face, 0, scale, +1);

								}
								// The count and the normal entries must follow each triangle at
								// once, because addNormMap reads the last nine position floats.
								createdVertexIndex += 3;
								addNormMap (pos, nol, normMap);

								// 四つ角対応
								if (face.VCount == 4) {
									if (side == 1) {
										// 左手系（頂点順とUVの問題を解決するための左手系置き換え）
										makeVArray (pos, uvw, col, mobj, face, 3, scale, -1);
										makeVArray (pos, uvw, col, mobj, face, 0, scale, -1);
										makeVArray (pos, uvw, col, mobj, face, 2, scale, -1);
									} else {
										// 右手系
										makeVArray (pos, uvw, col, mobj, face, 2, scale, +1);
										makeVArray (pos, uvw, col, mobj, face, 0, scale, +1);
										makeVArray (pos, uvw, col, mobj, face, 3, scale, +1);
									}
									createdVertexIndex += 3;
									addNormMap (pos, nol, normMap);
								}

							}

						}
						if( createdVertexIndex > endingVertexIndex ){
							ModelPart part = new ModelPart();
							part.Material = new Material();
							// Backslashes become forward slashes, and the same string is stored as
							// both name and path for the colour and spec textures.
							part.Material.TexName [UniformName.ColorTex] = doc.Materials [mat_no].TexPath.Replace("\\","/");
							part.Material.TexPath [UniformName.ColorTex] = doc.Materials [mat_no].TexPath.Replace("\\","/");
							part.Material.TexName [UniformName.SpecMap] = doc.Materials [mat_no].BumpTexPath.Replace("\\","/");
							part.Material.TexPath [UniformName.SpecMap] = doc.Materials [mat_no].BumpTexPath.Replace("\\","/");
							part.Start = endingVertexIndex;
							part.VCount = createdVertexIndex - endingVertexIndex;
							Part.Add( part );
						}
					}
				}
			}
			// Every vertex at exactly the same position gets the plain mean of the face normals
			// recorded there, without renormalising. For example, normals (0,0,1) and (1,0,0) give
			// (0.5,0,0.5). Keys are positions only, so the averaging also crosses parts, materials
			// and the mirror seam.
			foreach (Vector3 corner in normMap.Keys) {
				Vector3 sumN = new Vector3 ();
				foreach (Tuple<Vector3, int> tpl in normMap[corner]) {
					sumN += tpl.Item1;
				}
				sumN /= (float)normMap [corner].Count;
				foreach (Tuple<Vector3, int> tpl in normMap[corner]) {
					// Item2 is the offset of that vertex's x component in nol.
					nol [tpl.Item2] = sumN.X;
					nol [tpl.Item2+1] = sumN.Y;
					nol [tpl.Item2+2] = sumN.Z;
				}
			}
			
			// 全部を1 VertexBufferに入れる
			VCount = createdVertexIndex;
			// A single buffer holds every part; each ModelPart selects its slice through Start and
			// VCount.
			VBuffer = new VertexBuffer ( createdVertexIndex, VDefSet.GetVertexFormats() );
			for(int i=0;i<VDefSet.ModelVDefs.Count;i++){
				ModelVDef vdef = VDefSet.ModelVDefs[i];
				if( vdef.AttVarName == AttName.a_Position )	VBuffer.SetVertices( i, pos.ToArray() );
				if( vdef.AttVarName == AttName.a_TexCoord )	VBuffer.SetVertices( i, uvw.ToArray() );
				if( vdef.AttVarName == AttName.a_Color )	VBuffer.SetVertices( i, col.ToArray() );
				if (vdef.AttVarName == AttName.a_Normal )	VBuffer.SetVertices (i, nol.ToArray ());
			}
		}

		private void makeVArray(
			List<float> pos,
			List<float> uv,
			List<float> color,
			MqObj mobj,
			Metaseq.Face face,
			int vIndexIndex,
			float scale,
			float xRev
		){
			// VIndex maps the face corner to the object's vertex. Scale applies to all axes, and
			// xRev = -1 mirrors x for the second side.
			pos.Add( (mobj.Vertices[ face.VIndex[vIndexIndex] ].X*scale*xRev)*1.0f );
			pos.Add( mobj.Vertices[ face.VIndex[vIndexIndex] ].Y*scale );
			pos.Add( (mobj.Vertices[ face.VIndex[vIndexIndex] ].Z*scale)*1.0f );
			MaxPos.X = Math.Max(MaxPos.X, pos[pos.Count-3]);
			MaxPos.Y = Math.Max(MaxPos.Y, pos[pos.Count-2]);
			MaxPos.Z = Math.Max(MaxPos.Z, pos[pos.Count-1]);
			MinPos.X = Math.Min(MinPos.X, pos[pos.Count-3]);
			MinPos.Y = Math.Min(MinPos.Y, pos[pos.Count-2]);
			MinPos.Z = Math.Min(MinPos.Z, pos[pos.Count-1]);
			// UV and colour are stored per face corner, so the corner index selects them directly
			// without going through VIndex.
			uv.Add( face.UV[vIndexIndex].X );
			uv.Add( face.UV[vIndexIndex].Y );
			color.Add( face.Color[vIndexIndex].X  );
			color.Add( face.Color[vIndexIndex].Y  );
			color.Add( face.Color[vIndexIndex].Z  );
			color.Add( face.Color[vIndexIndex].W  );
		}

		private void addNormMap( List<float> pos, List<float> norm, Dictionary<Vector3,List<Tuple<Vector3,int>>> normMap ){
			// Uses the three vertices makeVArray just appended, which must be one complete
			// triangle.
			Vector3 v0 = new Vector3 (
				pos [pos.Count - 9], pos [pos.Count - 8], pos [pos.Count - 7]
			);
			Vector3 v1 = new Vector3 (
				pos [pos.Count - 6], pos [pos.Count - 5], pos [pos.Count - 4]
			);
			Vector3 v2 = new Vector3 (
				pos [pos.Count - 3], pos [pos.Count - 2], pos [pos.Count - 1]
			);
			// All three corners get the same plane normal. The normal is appended to norm three
			// times so that norm stays in step with pos, one entry per vertex.
			Coll.CollPlane coll = new Coll.CollPlane (v0, v1, v2);
			norm.Add (coll.Nor.X);
			norm.Add (coll.Nor.Y);
			norm.Add (coll.Nor.Z);
			if (!normMap.ContainsKey (v0)) {
				normMap.Add ( v0, new List<Tuple<Vector3, int>>() );
			}
			// Records the normal and its offset under the corner's position so the averaging pass
			// can overwrite it later.
			normMap [v0].Add (new Tuple<Vector3, int> (coll.Nor, norm.Count - 3));

			norm.Add (coll.Nor.X);
			norm.Add (coll.Nor.Y);
			norm.Add (coll.Nor.Z);
			if (!normMap.ContainsKey (v1)) {
				normMap.Add ( v1, new List<Tuple<Vector3, int>>() );
			}
			normMap [v1].Add (new Tuple<Vector3, int> (coll.Nor, norm.Count - 3));

			norm.Add (coll.Nor.X);
			norm.Add (coll.Nor.Y);
			norm.Add (coll.Nor.Z);
			if (!normMap.ContainsKey (v2)) {
				normMap.Add ( v2, new List<Tuple<Vector3, int>>() );
			}
			normMap [v2].Add (new Tuple<Vector3, int> (coll.Nor, norm.Count - 3));
		}
	}
}
