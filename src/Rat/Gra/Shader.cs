/*
 * Wraps one shader program and records its attribute and uniform tables by querying the program
 * after it is created. Attribute and Uniform are plain records of index, name and type. Load
 * builds the program once, only when FilePath is set and nothing is loaded yet; Dispose releases
 * it.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Graphics;
using Rat.Gra;

namespace Rat.Gra
{	
	public class Attribute{
		public int			Index	;
		public string		Name	;
		public ShaderAttributeType	AType	;
		public Attribute(){
			Index = 0;
			Name = "";
			AType = ShaderAttributeType.Float3 ;
		}
		public Attribute(int index, string name, ShaderAttributeType atype){
			Index = index;
			Name = name;
			AType = atype;
		}
	}
	public class Uniform{
		public int 					Index	;
		public string 				Name	;
		public ShaderUniformType	AType	;
		/// <summary>
		/// Texture value reported by the program for this uniform through GetUniformTexture.
		/// </summary>
		public int 					TexNo;
		public Uniform(){
			
		}
	}

	public class ShaderUnit : IDisposable
	{
		public ShaderProgram SProgram;
		string m_filePath;
		public string FilePath  { get { return m_filePath ;} set { m_filePath = value ;} }
		public List< Attribute > Attributes;
		public List< Uniform > Uniforms;

		public ShaderUnit()
		{
			SProgram = null;
			FilePath = null;
			Attributes = new List< Attribute >();
			Uniforms = new List< Uniform > ();
		}

		public void Dispose()
		{
			if( SProgram != null ){
				SProgram.Dispose();
				SProgram = null;
			}
		}
		
		public void Load()
		{
			// The table lists are filled only when the program is created here, with each entry's
			// Index equal to its position in the program's own enumeration.
			if( SProgram==null && FilePath!=null ){
				SProgram = new ShaderProgram( FilePath );
				int cnt = SProgram.AttributeCount;
				for (int i = 0; i < cnt; i++) {
					Attribute attr = new Attribute ();
					attr.Index = i;
					attr.Name = SProgram.GetAttributeName (i);
					attr.AType = SProgram.GetAttributeType (i);
					Attributes.Add (attr);
				}

				int unicnt = SProgram.UniformCount;
				for (int i = 0; i < unicnt; i++) {
					Uniform uni = new Uniform();
					uni.Index = i;
					uni.Name = SProgram.GetUniformName (i);
					uni.AType = SProgram.GetUniformType (i);
					uni.TexNo = SProgram.GetUniformTexture (i);
					Uniforms.Add (uni);
				}
			}
		}
	}

}
