/*
 * Describes one line segment by two endpoints, a color and a slot number, and can be tied to an
 * object whose ViewMatrix moves it. LineManager reads the transformed endpoints when filling its
 * vertex array, and it rewrites LineIndex so the value matches the line's place in its list.
 */
using GlasshouseEngine.Interfaces;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GlasshouseEngine.Managers
{
    public class Line
    {
        public Line(Vector3 startPoint, Vector3 endPoint, Color color, IGlasshouseTransformable containerObject, int lineIndex)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
            Color = color;
            LineIndex = lineIndex;
            _containerObject = containerObject;
        }

        private readonly IGlasshouseTransformable _containerObject;

        public Vector3 StartPoint
        {
            get;
            set;
        }

        public Vector3 EndPoint
        {
            get;
            set;
        }

        public Color Color
        {
            get;
            set;
        }

        /// <summary>
        /// This is the line's slot in the vertex array, and its vertices sit at LineIndex*2 and
        /// LineIndex*2+1. The value passed to the constructor can go stale after removals until
        /// LineManager renumbers the lines.
        /// </summary>
        public int LineIndex
        {
            get;
            set;
        }

        public Vector3 TransformedEndPoint
        {
            get
            {
                if (ContainerObject != null)
                {
                    return Vector3.Transform(EndPoint, ContainerObject.ViewMatrix);
                }

                return EndPoint;
            }
        }

        public Vector3 TransformedStartPoint
        {
            get
            {
                if (ContainerObject != null)
                {
                    return Vector3.Transform(StartPoint, ContainerObject.ViewMatrix);
                }

                return StartPoint;
            }
        }

        public IGlasshouseTransformable ContainerObject
        {
            get { return _containerObject; }
        }
    }
}
