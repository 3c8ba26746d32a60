// Stands in for MvvmCross's fluent binding set (Bind(view).To(vm => vm.X).WithConversion(name, parameter), Apply()).
using System.ComponentModel;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using MvvmCross.Base;
using MvvmCross.Converters;

namespace MvvmCross.Binding.BindingContext
{
    /// <summary>
    /// Bindings of target objects (views) of <typeparamref name="TOwningTarget"/> to a view model.
    /// The platform creates it with the owner and its view model (CreateBindingSet).
    /// </summary>
    public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource>
        where TOwningTarget : class
        where TSource : class
    {
        private readonly TSource _source;
        private readonly List<IMvxFluentBinding> _descriptions = new List<IMvxFluentBinding>();

        public MvxFluentBindingDescriptionSet(TOwningTarget bindingContextOwner, TSource source)
        {
            // The owner is dropped, while MvvmCross adds applied bindings to the owner's binding
            // context and disposes them with it. Here no binding is ever removed once applied.
            _source = source;
        }

        public MvxFluentBindingDescription<TTarget, TSource> Bind<TTarget>(TTarget target) where TTarget : class
        {
            var description = new MvxFluentBindingDescription<TTarget, TSource>(target);
            _descriptions.Add(description);
            return description;
        }

        public void Apply()
        {
            foreach (var description in _descriptions)
                description.Apply(_source);
        }
    }

    internal interface IMvxFluentBinding
    {
        void Apply(object source);
    }

    /// <summary>
    /// One binding: the target's Text property follows the source path (through the converter,
    /// re-read on PropertyChanged of every object on the path). When the target has a TextChanged
    /// event, what is typed flows back to the source (ConvertBack, then the source property's type).
    /// </summary>
    public class MvxFluentBindingDescription<TTarget, TSource> : IMvxFluentBinding
        where TTarget : class
        where TSource : class
    {
        /// <summary>
        /// Every binding here targets the view's Text property, while MvvmCross uses the property
        /// named with For or else a default registered for the view's type.
        /// </summary>
        private const string TargetPropertyName = "Text";

        private readonly TTarget _target;
        private readonly PropertyInfo _targetProperty;
        private List<MemberInfo> _path;
        private IMvxValueConverter _converter;
        private object _converterParameter;

        private object _source;
        private readonly List<(INotifyPropertyChanged owner, PropertyChangedEventHandler handler)> _subscriptions =
            new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        private bool _updatingTarget;
        private bool _updatingSource;

        internal MvxFluentBindingDescription(TTarget target)
        {
            _target = target;
            _targetProperty = target.GetType().GetProperty(TargetPropertyName)
                ?? throw new InvalidOperationException($"{target.GetType().Name} has no {TargetPropertyName} property to bind");
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourcePropertyPath)
        {
            _path = MemberPath(sourcePropertyPath.Body);
            return this;
        }

        /// <summary>Uses the value converter class named <paramref name="converterName"/> + "ValueConverter".</summary>
        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(string converterName, object converterParameter = null)
        {
            _converter = MvxValueConverterLookup.Find(converterName);
            _converterParameter = converterParameter;
            return this;
        }

        void IMvxFluentBinding.Apply(object source)
        {
            _source = source;
            SubscribeSourcePath();
            ListenToTarget();
            UpdateTarget();
        }

        private static List<MemberInfo> MemberPath(Expression body)
        {
            var path = new List<MemberInfo>();
            while (body is UnaryExpression unary && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked))
                body = unary.Operand;
            while (body is MemberExpression member)
            {
                path.Insert(0, member.Member);
                body = member.Expression;
            }
            if (!(body is ParameterExpression))
                throw new ArgumentException("Binding path must be a chain of properties of the view model: " + body);
            return path;
        }

        private static object GetMember(MemberInfo member, object owner)
            => member is PropertyInfo property ? property.GetValue(owner) : ((FieldInfo)member).GetValue(owner);

        private static Type MemberType(MemberInfo member)
            => member is PropertyInfo property ? property.PropertyType : ((FieldInfo)member).FieldType;

        private void SubscribeSourcePath()
        {
            foreach (var (owner, handler) in _subscriptions)
                owner.PropertyChanged -= handler;
            _subscriptions.Clear();

            var current = _source;
            foreach (var member in _path)
            {
                if (current == null)
                    break;
                if (current is INotifyPropertyChanged notifier)
                {
                    var name = member.Name;
                    PropertyChangedEventHandler handler = (sender, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                            OnSourceChanged();
                    };
                    notifier.PropertyChanged += handler;
                    _subscriptions.Add((notifier, handler));
                }
                current = GetMember(member, current);
            }
        }

        private void OnSourceChanged()
        {
            if (_updatingSource)
                return;
            SubscribeSourcePath();
            if (Mvx.IoCProvider.TryResolve<IMvxMainThreadAsyncDispatcher>(out var dispatcher) && !dispatcher.IsOnMainThread)
                dispatcher.ExecuteOnMainThreadAsync(UpdateTarget);
            else
                UpdateTarget();
        }

        private void UpdateTarget()
        {
            object value = _source;
            foreach (var member in _path)
            {
                if (value == null)
                    break;
                value = GetMember(member, value);
            }
            if (_converter != null)
                value = _converter.Convert(value, _targetProperty.PropertyType, _converterParameter, CultureInfo.CurrentUICulture);
            if (value != null && _targetProperty.PropertyType == typeof(string) && !(value is string))
                value = value.ToString();
            if (Equals(_targetProperty.GetValue(_target), value))
                return;

            _updatingTarget = true;
            try
            {
                _targetProperty.SetValue(_target, value);
            }
            finally
            {
                _updatingTarget = false;
            }
        }

        /// <summary>Hooks the target's "TextChanged" event, whatever its delegate type, when it has one.</summary>
        private void ListenToTarget()
        {
            // Whether values flow back to the source depends here only on the event existing,
            // while MvvmCross decides by the binding mode (OneWay, TwoWay and so on, or the
            // target's default).
            var changed = _target.GetType().GetEvent(TargetPropertyName + "Changed");
            if (changed == null || _path.Count == 0)
                return;
            var invoke = changed.EventHandlerType.GetMethod("Invoke");
            if (invoke.ReturnType != typeof(void))
                return;
            var parameters = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            var call = Expression.Call(Expression.Constant(this), GetType().GetMethod(nameof(OnTargetChanged), BindingFlags.NonPublic | BindingFlags.Instance));
            changed.AddEventHandler(_target, Expression.Lambda(changed.EventHandlerType, call, parameters).Compile());
        }

        /// <summary>Writes the target's value to the source; a value the source type cannot take is not written.</summary>
        private void OnTargetChanged()
        {
            if (_updatingTarget)
                return;

            object owner = _source;
            for (int i = 0; i < _path.Count - 1 && owner != null; i++)
                owner = GetMember(_path[i], owner);
            if (owner == null)
                return;

            var member = _path[_path.Count - 1];
            var sourceType = MemberType(member);
            object value = _targetProperty.GetValue(_target);
            try
            {
                if (_converter != null)
                    value = _converter.ConvertBack(value, sourceType, _converterParameter, CultureInfo.CurrentUICulture);
                value = ToSourceType(value, sourceType);
            }
            catch (Exception)
            {
                return;
            }

            _updatingSource = true;
            try
            {
                if (member is PropertyInfo property)
                {
                    if (property.CanWrite)
                        property.SetValue(owner, value);
                }
                else
                    ((FieldInfo)member).SetValue(owner, value);
            }
            finally
            {
                _updatingSource = false;
            }
        }

        private static object ToSourceType(object value, Type sourceType)
        {
            if (value == null || sourceType.IsInstanceOfType(value))
                return value;
            var underlying = Nullable.GetUnderlyingType(sourceType);
            var text = value.ToString();
            if (text.Length == 0 && (underlying != null || !sourceType.IsValueType))
                return null;
            return TypeDescriptor.GetConverter(underlying ?? sourceType).ConvertFromString(null, CultureInfo.CurrentCulture, text);
        }
    }

    /// <summary>Finds a value converter by name among the loaded assemblies: "X" → class XValueConverter.</summary>
    internal static class MvxValueConverterLookup
    {
        private static readonly Dictionary<string, IMvxValueConverter> Found = new Dictionary<string, IMvxValueConverter>();

        public static IMvxValueConverter Find(string name)
        {
            lock (Found)
            {
                if (Found.TryGetValue(name, out var converter))
                    return converter;

                var type = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(LoadableTypes)
                    .FirstOrDefault(t => t.Name == name + "ValueConverter" && !t.IsAbstract && typeof(IMvxValueConverter).IsAssignableFrom(t))
                    ?? throw new InvalidOperationException($"No value converter {name}ValueConverter is loaded");
                converter = (IMvxValueConverter)Activator.CreateInstance(type);
                Found[name] = converter;
                return converter;
            }
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
