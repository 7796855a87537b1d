/*
 * Keeps a capped list of debug line segments and draws them as one batch. Adding or clearing lines
 * marks the vertex array for a rebuild, and the next Update renumbers every line to its list
 * position and writes it as two vertices. Lines tied to a container, or marked updatable, are
 * rewritten every frame so they follow moving objects. Initialize must run before Update or Draw,
 * because it loads the effect and allocates the vertex array.
 */
using System.Collections.Generic;
using System.IO;
using GlasshouseEngine.Interfaces;
using GlasshouseEngine.Settings;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GlasshouseEngine.Managers
{
	public class LineManager : DrawableGameComponent
	{
		/// <summary>
		/// This caps the number of stored lines, and the vertex array is sized at twice this value,
		/// one vertex per endpoint.
		/// </summary>
		private const int MAX_LINES = 4096;

		public LineManagerRenderTechnique RenderTechnique { get; set; }

		public LineManager(Game game) : base(game)
		{
			Enabled = true;
			_lineList = new List<Line>();
			_perFrameUpdateList = new List<Line>();

			_buildVertexBuffer = true;
			LineType = PrimitiveType.LineList;
			RenderTechnique = LineManagerRenderTechnique.BasicLineRendering;
		}

		#region Variables

		//Vertices of the lines
		VertexPositionColor[] _vertexBuffer;
		//Defines the type of line are we're drawing
		VertexDeclaration _vertexDeclaration;
		//Used for tracking shit
		readonly List<Line> _lineList;
		//This one holds lines which changes ever frame
		readonly List<Line> _perFrameUpdateList;
		//what kind of lines should we draw
		PrimitiveType _lineType;
		//have the lines changed ? 
		bool _buildVertexBuffer;
		//sweet, sweet effect!
		Effect _effect;

		#endregion

		#region Properties

		public PrimitiveType LineType
		{
			get { return _lineType; }
			set
			{
				_lineType = value;
			}
		}

		#endregion


		#region Lines!

		public Line AddLine(Vector3 startPoint, Vector3 endPoint, Color color, IGlasshouseTransformable containerObject, bool updatable)
		{	
			// we've got too many lines, remove one from our list before we add 
			if (_lineList.Count >= MAX_LINES)
			{
				// At the cap the oldest line is dropped from both lists, so every remaining line
				// sits one place lower than its LineIndex says. The rebuild flag set below makes
				// Update correct this: with 4096 lines, the new line gets index 4095 and the
				// others are renumbered 0 to 4094.
				_perFrameUpdateList.Remove(_lineList[0]);
				_lineList.RemoveAt(0);
			}

			Line newLine = new Line(startPoint, endPoint, color, containerObject, _lineList.Count);
			_lineList.Add(newLine);

			// need to update our lines every frame
			if(containerObject != null || updatable)
			{
				// Lines with a container must be transformed again each frame, because the
				// container's matrix can change between frames.
				_perFrameUpdateList.Add(newLine);
			}

			_buildVertexBuffer = true;
			return newLine;
		}

		public Line AddLine(Vector3 startPoint, Vector3 endPoint, Color color, IGlasshouseTransformable containerObject)
		{
			return AddLine(startPoint, endPoint, color, containerObject, false);
		}

		public Line AddLine(Vector3 startPoint, Vector3 endPoint, IGlasshouseTransformable containerObject)
		{
			return AddLine(startPoint, endPoint, Color.Pink, containerObject, false);
		}

		public Line AddLine(Vector3 startPoint, Vector3 endPoint, Color color)
		{
			return AddLine(startPoint, endPoint, color, null, false);
		}

		public Line AddLine(Vector3 startPoint, Vector3 endPoint)
		{
			return AddLine(startPoint, endPoint, Color.Pink, null, false);
		}


		public Line AddRay(Ray ray, Color color, IGlasshouseTransformable containerObject)
		{
			return AddLine(ray.Position, ray.Position + ray.Direction, color, containerObject, false);
		}

		public Line AddRay(Ray ray, Color color)
		{
			return AddRay(ray, color, null);
		}

		public Line AddRay(Ray ray)
		{
			return AddRay(ray, Color.Cyan, null);
		}


		public List<Line> AddBox(BoundingBox box, Color color, IGlasshouseTransformable containerObject)
		{
			return AddBox(box.GetCorners(), color, containerObject);
		}

		public List<Line> AddBox(Vector3[] corners, Color color, IGlasshouseTransformable containerObject)
		{
			// Builds the twelve edges of a box from eight corners. Corners 0 to 3 form one face
			// and 4 to 7 the opposite face, and corner n joins corner n+4. The returned list can
			// be passed to ClearList to remove the box.
			return new List<Line>
			{
				// Bottom Box
				AddLine(corners[0], corners[1], color, containerObject),
				AddLine(corners[1], corners[2], color, containerObject),
				AddLine(corners[2], corners[3], color, containerObject),
				AddLine(corners[3], corners[0], color, containerObject),

				// Top Box
				AddLine(corners[4], corners[5], color, containerObject),
				AddLine(corners[5], corners[6], color, containerObject),
				AddLine(corners[6], corners[7], color, containerObject),
				AddLine(corners[7], corners[4], color, containerObject),

				// Verticals
				AddLine(corners[0], corners[4], color, containerObject),
				AddLine(corners[1], corners[5], color, containerObject),
				AddLine(corners[2], corners[6], color, containerObject),
				AddLine(corners[3], corners[7], color, containerObject)
			};
		}

		public List<Line> AddBox(BoundingBox box, Color color)
		{
			return AddBox(box, color, null);
		}

		public List<Line> AddBox(BoundingBox box)
		{
			return AddBox(box, Color.Pink, null);

		}

		public List<Line> AddLocator(Vector3 pos)
		{
			return AddLocator(pos, 10, Color.Pink);
		}

		public List<Line> AddLocator(Vector3 pos, Color color)
		{
			return AddLocator(pos, 10, color);
		}

		public List<Line> AddLocator(Vector3 pos, float size, Color color)
		{
			return AddLocator(pos, size, color, color, color);
		}

		public List<Line> AddLocator(Vector3 pos, float size, Color color1, Color color2, Color color3)
		{
			// Size is the full span of each axis mark, so halving it centres the segments on pos.
			// With size 10, each segment runs from pos minus 5 to pos plus 5 along X, Y and Z.
			size /= 2;

			return new List<Line>
			{
				AddLine(new Vector3(-size + pos.X, pos.Y, pos.Z), new Vector3(size + pos.X, pos.Y, pos.Z), color1),
				AddLine(new Vector3(pos.X, -size + pos.Y, pos.Z), new Vector3(pos.X, size + pos.Y, pos.Z), color2),
				AddLine(new Vector3(pos.X, pos.Y, -size + pos.Z), new Vector3(pos.X, pos.Y, size + pos.Z), color3)
			};
		}


		#endregion

		#region Clearing Lines

		public void ClearAll()
		{
			_buildVertexBuffer = true;

			_lineList.Clear();
			_perFrameUpdateList.Clear();
		}

		public void ClearList(List<Line> lineList)
		{
			_buildVertexBuffer = true;

			foreach (Line ln in lineList)
			{
				_lineList.Remove(ln);
				_perFrameUpdateList.Remove(ln);
			}
		}

		public void ClearList(IGlasshouseTransformable item)
		{
			_buildVertexBuffer = true;

			// The container is compared by reference, so passing null removes every line that was
			// added without a container.
			_lineList.RemoveAll(lne => lne.ContainerObject == item);
			_perFrameUpdateList.RemoveAll(lne => lne.ContainerObject == item);
		}

		#endregion

		public override void Initialize()
		{
			_effect = Game.Content.Load<Effect>(Path.Combine(Directories.ShaderDirectory, "LineRendering"));
			_vertexDeclaration = new VertexDeclaration(Game.GraphicsDevice, VertexPositionColor.VertexElements);
			
			// time to set up our vertex buffer! each line needs two vertices, so we just add 2* MAX_LINES.
			_vertexBuffer = new VertexPositionColor[MAX_LINES * 2];

			base.Initialize();
		}

		public override void Update(GameTime gameTime)
		{
			if (!Enabled) return;

			// Renumbering before writing keeps the array dense, so slots 0 to Count-1 hold exactly
			// the current lines, which Draw relies on.
			if (_buildVertexBuffer)
			{
				// keep each line's slot in step with its place in the list
				for (int i = 0; i < _lineList.Count; i++)
				{
					_lineList[i].LineIndex = i;
				}

				UpdateVertexBuffer(_lineList);
			}

			// Runs every frame, even after a full rebuild, to rewrite lines whose container may
			// have moved.
			UpdateVertexBuffer(_perFrameUpdateList);

			base.Update(gameTime);
		}

		public override void Draw(GameTime gameTime)
		{
			if (_lineList.Count == 0 || !Enabled)
				return;

			Game.GraphicsDevice.RenderState.AlphaBlendEnable = true;
			Game.GraphicsDevice.VertexDeclaration = _vertexDeclaration;
			Game.GraphicsDevice.RenderState.DepthBufferEnable = true;

			EffectParameter parameter = _effect.Parameters["worldViewProj"];
			parameter.SetValue(CameraManager.ActiveCamera.ViewMatrix * CameraManager.ActiveCamera.ProjectionMatrix);
			// The technique is looked up by the enum member's name, so each
			// LineManagerRenderTechnique value needs a technique of the same name in the
			// LineRendering effect.
			_effect.CurrentTechnique = _effect.Techniques[RenderTechnique.ToString()];
			
			// now draw our lines
			_effect.Begin(SaveStateMode.None);
			foreach (EffectPass pass in _effect.CurrentTechnique.Passes)
			{
				pass.Begin();
				// Draws from vertex 0 with the line count as the primitive count. For a line list
				// this uses two vertices per line, which matches the layout UpdateVertexBuffer
				// writes.
				Game.GraphicsDevice.DrawUserPrimitives(_lineType, _vertexBuffer, 0, _lineList.Count);
				pass.End();
			}

			_effect.End();

			base.Draw(gameTime);
		}

		/// <summary>
		/// Writes each given line's transformed endpoints, in its color, into slots LineIndex*2 and
		/// LineIndex*2+1, then clears the rebuild flag. Callers must renumber the lines first
		/// whenever the list has changed.
		/// </summary>
		protected void UpdateVertexBuffer(List<Line> lineList)
		{
			foreach (Line ln in lineList)
			{
				_vertexBuffer[(ln.LineIndex * 2)] = new VertexPositionColor(ln.TransformedStartPoint, ln.Color);
				_vertexBuffer[(ln.LineIndex * 2) + 1] = new VertexPositionColor(ln.TransformedEndPoint, ln.Color);
			}
			_buildVertexBuffer = false;
		}
	}
}
