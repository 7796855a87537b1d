// Stand-in for Microsoft XNA Framework 3.1: Model, its bones, meshes, mesh parts and their collections (drawing does nothing).
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class ModelBone
    {
        internal ModelBone(string name, int index, ModelBone parent, Matrix transform)
        {
            Name = name;
            Index = index;
            Parent = parent;
            Transform = transform;
        }

        public string Name { get; private set; }
        public int Index { get; private set; }
        public ModelBone Parent { get; private set; }
        public Matrix Transform { get; set; }
    }

    public sealed class ModelBoneCollection : ReadOnlyCollection<ModelBone>
    {
        internal ModelBoneCollection(IList<ModelBone> bones)
            : base(bones)
        {
        }
    }

    public sealed class ModelEffectCollection : ReadOnlyCollection<Effect>
    {
        internal ModelEffectCollection(IList<Effect> effects)
            : base(effects)
        {
        }
    }

    public sealed class ModelMeshPart
    {
        private ModelMesh _mesh;
        private Effect _effect;

        internal ModelMeshPart(ModelMesh mesh, Effect effect)
        {
            _mesh = mesh;
            _effect = effect;
        }

        public Effect Effect
        {
            get { return _effect; }
            set
            {
                _effect = value;
                _mesh.UpdateEffects();
            }
        }
    }

    public sealed class ModelMeshPartCollection : ReadOnlyCollection<ModelMeshPart>
    {
        internal ModelMeshPartCollection(IList<ModelMeshPart> parts)
            : base(parts)
        {
        }
    }

    public sealed class ModelMesh
    {
        private readonly List<ModelMeshPart> _parts = new List<ModelMeshPart>();
        private readonly List<Effect> _effects = new List<Effect>();

        internal ModelMesh(string name, ModelBone parentBone, BoundingSphere boundingSphere, Effect effect)
        {
            Name = name;
            ParentBone = parentBone;
            BoundingSphere = boundingSphere;
            MeshParts = new ModelMeshPartCollection(_parts);
            Effects = new ModelEffectCollection(_effects);
            _parts.Add(new ModelMeshPart(this, effect));
            UpdateEffects();
        }

        public string Name { get; private set; }
        public ModelBone ParentBone { get; private set; }
        public BoundingSphere BoundingSphere { get; private set; }
        public ModelMeshPartCollection MeshParts { get; private set; }
        public ModelEffectCollection Effects { get; private set; }

        public void Draw()
        {
        }

        internal void UpdateEffects()
        {
            _effects.Clear();
            foreach (ModelMeshPart part in _parts)
            {
                if (part.Effect != null && !_effects.Contains(part.Effect))
                {
                    _effects.Add(part.Effect);
                }
            }
        }
    }

    public sealed class ModelMeshCollection : ReadOnlyCollection<ModelMesh>
    {
        internal ModelMeshCollection(IList<ModelMesh> meshes)
            : base(meshes)
        {
        }
    }

    // One bone, one mesh with one part: what ContentManager builds from a Wavefront .obj file.
    public sealed class Model
    {
        internal Model(GraphicsDevice device, string name, BoundingBox box, BoundingSphere sphere)
        {
            ModelBone root = new ModelBone("Root", 0, null, Matrix.Identity);
            Root = root;
            Bones = new ModelBoneCollection(new List<ModelBone> { root });
            Meshes = new ModelMeshCollection(new List<ModelMesh> { new ModelMesh(name, root, sphere, new BasicEffect(device, null)) });
            Tag = new object[] { box };
        }

        public ModelBone Root { get; private set; }
        public ModelBoneCollection Bones { get; private set; }
        public ModelMeshCollection Meshes { get; private set; }
        public object Tag { get; set; }

        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms)
        {
            for (int i = 0; i < Bones.Count; i++)
            {
                ModelBone bone = Bones[i];
                destinationBoneTransforms[i] = bone.Parent == null ? bone.Transform : bone.Transform * destinationBoneTransforms[bone.Parent.Index];
            }
        }
    }
}
