/*
 * Holds a sound source's position, facing, up direction and velocity as plain read-write vectors.
 */
using Microsoft.Xna.Framework;

namespace GlasshouseEngine.Audio
{
  public class GlasshouseAudioEmitter
  {
    private Vector3 _position;
    private Vector3 _forward;
    private Vector3 _up;
    private Vector3 _velocity;

    /// <summary>
    /// Leaves all four vectors at zero until they are set.
    /// </summary>
    public GlasshouseAudioEmitter() { }
    public GlasshouseAudioEmitter(Vector3 p, Vector3 f, Vector3 u, Vector3 v)
    {
      _position = p;
      _forward = f;
      _up = u;
      _velocity = v;
    }

    public Vector3 Position
    {
      get { return _position; }
      set { _position = value; }
    }

    public Vector3 Forward
    {
      get { return _forward; }
      set { _forward = value; }
    }

    public Vector3 Up
    {
      get { return _up; }
      set { _up = value; }
    }

    public Vector3 Velocity
    {
      get { return _velocity; }
      set { _velocity = value; }
    }

  }
}
