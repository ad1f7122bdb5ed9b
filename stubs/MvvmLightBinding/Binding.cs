// Stand-in for the data binding of MvvmLight's Android platform library (GalaSoft.MvvmLight.Platform),
// which no registry serves (MvvmLightLibsStd10 has the rest of MvvmLight): Binding, Binding<TSource,
// TTarget>, BindingMode and SetBinding. A binding reads its source by reflection, follows
// INotifyPropertyChanged along the source path (and an EditText's TextChanged or a CheckBox's
// CheckedChange when a view is the source), writes the target, and in TwoWay mode writes back.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace GalaSoft.MvvmLight.Helpers
{
    public enum BindingMode
    {
        OneTime,
        OneWay,
        TwoWay,
    }

    public abstract class Binding
    {
        /// <summary>Stops observing the source and the target.</summary>
        public abstract void Detach();

        /// <summary>Runs the source-changed action, or copies the source value to the target.</summary>
        public abstract void ForceUpdateValueFromSourceToTarget();
    }

    public class Binding<TSource, TTarget> : Binding
    {
        private readonly PropertyPath _source;
        private readonly PropertyPath _target;
        private readonly BindingMode _mode;
        private Func<TSource, TTarget> _convertSourceToTarget;
        private Func<TTarget, TSource> _convertTargetToSource;
        private Action _onSourceUpdate;
        private bool _updating;

        public Binding(object source, string sourcePropertyName, object target, string targetPropertyName, BindingMode mode = BindingMode.OneWay)
            : this(new PropertyPath(source, sourcePropertyName), new PropertyPath(target, targetPropertyName), mode)
        {
        }

        internal Binding(PropertyPath source, PropertyPath target, BindingMode mode)
        {
            _source = source;
            _target = target;
            _mode = mode;
            _source.Changed += ForceUpdateValueFromSourceToTarget;
            if (_target == null)
            {
                return;
            }
            ForceUpdateValueFromSourceToTarget();
            if (mode != BindingMode.OneTime)
            {
                _source.Attach();
            }
            if (mode == BindingMode.TwoWay)
            {
                _target.Changed += UpdateSourceFromTarget;
                _target.Attach();
            }
        }

        /// <summary>Sets how a source value becomes a target value, and applies it at once.</summary>
        public Binding<TSource, TTarget> ConvertSourceToTarget(Func<TSource, TTarget> convert)
        {
            _convertSourceToTarget = convert;
            ForceUpdateValueFromSourceToTarget();
            return this;
        }

        /// <summary>Sets how a target value becomes a source value when a TwoWay binding writes back.</summary>
        public Binding<TSource, TTarget> ConvertTargetToSource(Func<TTarget, TSource> convert)
        {
            _convertTargetToSource = convert;
            return this;
        }

        /// <summary>Runs the callback at once, then every time the source changes (in any mode).</summary>
        public Binding<TSource, TTarget> WhenSourceChanges(Action callback)
        {
            _onSourceUpdate = callback;
            _source.Attach();
            ForceUpdateValueFromSourceToTarget();
            return this;
        }

        public override void Detach()
        {
            _source.Detach();
            _target?.Detach();
            _onSourceUpdate = null;
        }

        public override void ForceUpdateValueFromSourceToTarget()
        {
            if (_updating)
            {
                return;
            }
            _updating = true;
            try
            {
                _onSourceUpdate?.Invoke();
                if (_target != null && _target.CanSet)
                {
                    _target.SetValue(Convert(_source.GetValue()));
                }
            }
            finally
            {
                _updating = false;
            }
        }

        private void UpdateSourceFromTarget()
        {
            if (_updating)
            {
                return;
            }
            _updating = true;
            try
            {
                if (_source.CanSet)
                {
                    var value = _target.GetValue();
                    _source.SetValue(_convertTargetToSource != null && value is TTarget target ? _convertTargetToSource(target) : value);
                }
            }
            finally
            {
                _updating = false;
            }
        }

        private TTarget Convert(object value)
        {
            if (_convertSourceToTarget != null)
            {
                return _convertSourceToTarget(value is TSource source ? source : default(TSource));
            }
            if (value is TTarget target)
            {
                return target;
            }
            if (value == null)
            {
                return default(TTarget);
            }
            if (typeof(TTarget) == typeof(string))
            {
                return (TTarget)(object)value.ToString();
            }
            // A value of a type that has no conversion (before a converter is attached) leaves
            // the target at its default, as the bound view shows nothing for it.
            try
            {
                return (TTarget)PropertyPath.ChangeType(value, typeof(TTarget));
            }
            catch (InvalidCastException)
            {
                return default(TTarget);
            }
        }
    }

    public static class BindingExtensions
    {
        /// <summary>A binding on the property the expression names, used with WhenSourceChanges.</summary>
        public static Binding<TSource, TSource> SetBinding<TSource>(this object source, Expression<Func<TSource>> sourcePropertyExpression, BindingMode mode = BindingMode.OneWay)
        {
            return new Binding<TSource, TSource>(PropertyPath.From(sourcePropertyExpression), null, mode);
        }

        /// <summary>Binds the target property to the source property, both named by expressions.</summary>
        public static Binding<TSource, TTarget> SetBinding<TSource, TTarget>(this object target, Expression<Func<TSource>> sourcePropertyExpression, Expression<Func<TTarget>> targetPropertyExpression, BindingMode mode = BindingMode.OneWay)
        {
            return new Binding<TSource, TTarget>(PropertyPath.From(sourcePropertyExpression), PropertyPath.From(targetPropertyExpression), mode);
        }
    }

    /// <summary>
    /// A chain of members from a root object (vm.A.B): reads and writes the last one, and raises
    /// Changed when any link reports a change. When an inner object is replaced the chain is
    /// hooked again onto the new one.
    /// </summary>
    internal sealed class PropertyPath
    {
        // The event an Android view raises when the property of that name changes.
        private static readonly Dictionary<string, string> ViewEvents = new Dictionary<string, string>
        {
            { "Text", "TextChanged" }, { "Checked", "CheckedChange" },
        };

        private readonly object _root;
        private readonly string[] _names;
        private readonly MemberInfo[] _members;
        private readonly List<Action> _unhooks = new List<Action>();

        public PropertyPath(object root, string path)
        {
            _root = root;
            _names = path.Split('.');
            _members = new MemberInfo[_names.Length];
        }

        private PropertyPath(object root, List<MemberInfo> members)
        {
            _root = root;
            _members = members.ToArray();
            _names = Array.ConvertAll(_members, m => m.Name);
        }

        public event Action Changed;

        public static PropertyPath From(LambdaExpression expression)
        {
            var members = new List<MemberInfo>();
            var node = expression.Body;
            while (node is UnaryExpression unary && node.NodeType == ExpressionType.Convert)
            {
                node = unary.Operand;
            }
            while (node is MemberExpression member)
            {
                members.Insert(0, member.Member);
                node = member.Expression;
            }
            object root = node == null ? null : Expression.Lambda<Func<object>>(Expression.Convert(node, typeof(object))).Compile()();
            return new PropertyPath(root, members);
        }

        public bool CanSet
        {
            get
            {
                var owner = Owner;
                if (owner == null && !IsStatic(_members[_members.Length - 1]))
                {
                    return false;
                }
                var last = Member(owner, _names.Length - 1);
                return last is FieldInfo || last is PropertyInfo property && property.CanWrite;
            }
        }

        public object GetValue()
        {
            var owner = Owner;
            var last = _names.Length - 1;
            return owner == null && !IsStatic(_members[last]) ? null : Read(Member(owner, last), owner);
        }

        public void SetValue(object value)
        {
            var owner = Owner;
            var member = Member(owner, _names.Length - 1);
            var type = member is PropertyInfo property ? property.PropertyType : ((FieldInfo)member).FieldType;
            value = value == null || type.IsInstanceOfType(value) ? value : ChangeType(value, type);
            if (member is PropertyInfo writable)
            {
                writable.SetValue(owner, value);
            }
            else
            {
                ((FieldInfo)member).SetValue(owner, value);
            }
        }

        /// <summary>Hooks every link of the chain that can report changes.</summary>
        public void Attach()
        {
            Detach();
            var current = _root;
            for (var level = 0; level < _names.Length; level++)
            {
                if (current == null && !IsStatic(_members[level]))
                {
                    break;
                }
                if (current != null)
                {
                    Hook(current, level);
                }
                if (level < _names.Length - 1)
                {
                    current = Read(Member(current, level), current);
                }
            }
        }

        public void Detach()
        {
            foreach (var unhook in _unhooks)
            {
                unhook();
            }
            _unhooks.Clear();
        }

        internal static object ChangeType(object value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsEnum ? Enum.ToObject(type, value) : System.Convert.ChangeType(value, type);
        }

        private void Hook(object current, int level)
        {
            var name = _names[level];
            var last = level == _names.Length - 1;
            if (current is INotifyPropertyChanged notifier)
            {
                PropertyChangedEventHandler handler = (sender, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                    {
                        if (!last)
                        {
                            Attach();
                        }
                        Changed?.Invoke();
                    }
                };
                notifier.PropertyChanged += handler;
                _unhooks.Add(() => notifier.PropertyChanged -= handler);
            }
            if (last && ViewEvents.TryGetValue(name, out var eventName) && current.GetType().GetEvent(eventName) is EventInfo viewEvent)
            {
                var method = typeof(PropertyPath).GetMethod(nameof(OnViewEvent), BindingFlags.NonPublic | BindingFlags.Instance);
                var handler = Delegate.CreateDelegate(viewEvent.EventHandlerType, this, method);
                viewEvent.AddEventHandler(current, handler);
                _unhooks.Add(() => viewEvent.RemoveEventHandler(current, handler));
            }
        }

        private void OnViewEvent(object sender, EventArgs e)
        {
            Changed?.Invoke();
        }

        private object Owner
        {
            get
            {
                var current = _root;
                for (var level = 0; level < _names.Length - 1; level++)
                {
                    if (current == null && !IsStatic(_members[level]))
                    {
                        return null;
                    }
                    current = Read(Member(current, level), current);
                }
                return current;
            }
        }

        // The member of a link: the one the expression named, else the property or field of that
        // name on the object's own type (the most derived declaration wins).
        private MemberInfo Member(object owner, int level)
        {
            if (_members[level] != null)
            {
                return _members[level];
            }
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            for (var type = owner.GetType(); type != null; type = type.BaseType)
            {
                var member = (MemberInfo)type.GetProperty(_names[level], flags) ?? type.GetField(_names[level], flags);
                if (member != null)
                {
                    return member;
                }
            }
            throw new MissingMemberException(owner.GetType().FullName, _names[level]);
        }

        private static object Read(MemberInfo member, object owner)
        {
            return member is PropertyInfo property ? property.GetValue(owner) : ((FieldInfo)member).GetValue(owner);
        }

        private static bool IsStatic(MemberInfo member)
        {
            return member is FieldInfo field ? field.IsStatic : member is PropertyInfo property && property.GetGetMethod(true).IsStatic;
        }
    }
}
