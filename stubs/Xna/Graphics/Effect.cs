// Stand-in for Microsoft XNA Framework 3.1: Effect and its parameters, techniques and passes (values kept, nothing drawn).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class EffectPool : IDisposable
    {
        public void Dispose()
        {
        }
    }

    // A parameter made on first use by name; it keeps the value last set.
    public sealed class EffectParameter
    {
        private readonly string _name;
        private object _value;
        private EffectParameterCollection _elements;
        private EffectParameterCollection _members;

        internal EffectParameter(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        public EffectParameterCollection Elements
        {
            get { return _elements ?? (_elements = new EffectParameterCollection()); }
        }

        public EffectParameterCollection StructureMembers
        {
            get { return _members ?? (_members = new EffectParameterCollection()); }
        }

        /// <summary>
        /// Each value is only kept here, and copied by Clone; XNA sends it to the effect's shader
        /// constants and offers GetValue methods to read it back.
        /// </summary>
        public void SetValue(bool value) { _value = value; }
        public void SetValue(int value) { _value = value; }
        public void SetValue(float value) { _value = value; }
        public void SetValue(Vector3 value) { _value = value; }
        public void SetValue(Vector4 value) { _value = value; }
        public void SetValue(Matrix value) { _value = value; }
        public void SetValue(Texture value) { _value = value; }

        internal EffectParameter Clone()
        {
            EffectParameter copy = new EffectParameter(_name);
            copy._value = _value;
            copy._elements = _elements == null ? null : _elements.Clone();
            copy._members = _members == null ? null : _members.Clone();
            return copy;
        }
    }

    public sealed class EffectParameterCollection : IEnumerable<EffectParameter>
    {
        private readonly List<EffectParameter> _list = new List<EffectParameter>();
        private readonly Dictionary<string, EffectParameter> _byName = new Dictionary<string, EffectParameter>();

        internal EffectParameterCollection()
        {
        }

        public int Count
        {
            get { return _list.Count; }
        }

        /// <summary>
        /// An unknown name creates and keeps a new parameter here; XNA returns null for a name the
        /// effect does not declare.
        /// </summary>
        public EffectParameter this[string name]
        {
            get
            {
                EffectParameter parameter;
                if (!_byName.TryGetValue(name, out parameter))
                {
                    parameter = Add(name);
                }
                return parameter;
            }
        }

        public EffectParameter this[int index]
        {
            get
            {
                if (index < 0)
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                while (_list.Count <= index)
                {
                    Add("[" + _list.Count + "]");
                }
                return _list[index];
            }
        }

        private EffectParameter Add(string name)
        {
            EffectParameter parameter = new EffectParameter(name);
            _list.Add(parameter);
            _byName[name] = parameter;
            return parameter;
        }

        internal EffectParameterCollection Clone()
        {
            EffectParameterCollection copy = new EffectParameterCollection();
            foreach (EffectParameter parameter in _list)
            {
                EffectParameter p = parameter.Clone();
                copy._list.Add(p);
                copy._byName[p.Name] = p;
            }
            return copy;
        }

        public IEnumerator<EffectParameter> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public sealed class EffectPass
    {
        private readonly string _name;

        internal EffectPass(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Begin and End do nothing here; in XNA they apply the pass's render states and shaders to
        /// the device.
        /// </summary>
        public void Begin()
        {
        }

        public void End()
        {
        }
    }

    public sealed class EffectPassCollection : IEnumerable<EffectPass>
    {
        private readonly List<EffectPass> _passes = new List<EffectPass>();

        internal EffectPassCollection()
        {
            _passes.Add(new EffectPass("P0"));
        }

        public int Count
        {
            get { return _passes.Count; }
        }

        public EffectPass this[int index]
        {
            get { return _passes[index]; }
        }

        public IEnumerator<EffectPass> GetEnumerator()
        {
            return _passes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    // A technique made on first use by name, with one pass.
    public sealed class EffectTechnique
    {
        private readonly string _name;
        private readonly EffectPassCollection _passes = new EffectPassCollection();

        internal EffectTechnique(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        public EffectPassCollection Passes
        {
            get { return _passes; }
        }
    }

    public sealed class EffectTechniqueCollection : IEnumerable<EffectTechnique>
    {
        private readonly List<EffectTechnique> _list = new List<EffectTechnique>();

        internal EffectTechniqueCollection()
        {
        }

        public int Count
        {
            get { return _list.Count; }
        }

        /// <summary>
        /// As with parameters, an unknown name creates and keeps a new technique here, where XNA
        /// returns null.
        /// </summary>
        public EffectTechnique this[string name]
        {
            get
            {
                foreach (EffectTechnique technique in _list)
                {
                    if (technique.Name == name)
                    {
                        return technique;
                    }
                }
                EffectTechnique created = new EffectTechnique(name);
                _list.Add(created);
                return created;
            }
        }

        public EffectTechnique this[int index]
        {
            get { return _list[index]; }
        }

        public IEnumerator<EffectTechnique> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Effect : GraphicsResource
    {
        private readonly EffectParameterCollection _parameters;
        private readonly EffectTechniqueCollection _techniques;
        private EffectTechnique _current;

        internal Effect(GraphicsDevice graphicsDevice)
            : base(graphicsDevice)
        {
            _parameters = new EffectParameterCollection();
            _techniques = new EffectTechniqueCollection();
        }

        // A copy with its own parameter values and the same techniques.
        protected Effect(GraphicsDevice graphicsDevice, Effect cloneSource)
            : base(graphicsDevice)
        {
            _parameters = cloneSource._parameters.Clone();
            _techniques = cloneSource._techniques;
            _current = cloneSource._current;
        }

        public EffectParameterCollection Parameters
        {
            get { return _parameters; }
        }

        public EffectTechniqueCollection Techniques
        {
            get { return _techniques; }
        }

        public EffectTechnique CurrentTechnique
        {
            get
            {
                if (_current == null)
                {
                    _current = _techniques.Count > 0 ? _techniques[0] : _techniques["Technique1"];
                }
                return _current;
            }
            set { _current = value; }
        }

        public virtual Effect Clone(GraphicsDevice device)
        {
            return new Effect(device, this);
        }

        public void Begin(SaveStateMode saveStateMode)
        {
        }

        public void End()
        {
        }
    }

    public class BasicEffect : Effect
    {
        /// <summary>
        /// The pool argument is ignored here; in XNA, effects created with the same pool share
        /// their shared parameters.
        /// </summary>
        public BasicEffect(GraphicsDevice device, EffectPool effectPool)
            : base(device)
        {
        }

        protected BasicEffect(GraphicsDevice device, BasicEffect clone)
            : base(device, clone)
        {
        }

        public override Effect Clone(GraphicsDevice device)
        {
            return new BasicEffect(device, this);
        }
    }
}
