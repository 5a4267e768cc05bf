// Stand-in for the TabTale framework: the injection container (one instance of each bound type for
// the whole run) and the game's data file it hands to the config models.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using LitJson;

namespace TabTale
{
    /// <summary>
    /// Resolves a type to its single instance. A bound type gives what it was bound to; any other
    /// class (model, signal, service) is created on first request, its [Inject] properties filled,
    /// and kept. A created config model reads the data file's object of its own type name.
    /// </summary>
    public class GameContext : IServiceResolver
    {
        private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();
        private readonly Dictionary<Type, Type> bindings = new Dictionary<Type, Type>();

        internal GameContext(GameDataFile data, SaveFile save)
        {
            Bind(typeof(GameDataFile), data);
            Bind(typeof(SaveFile), save);
        }

        internal void Bind(Type type, object instance)
        {
            instances[type] = instance;
        }

        internal void Bind(Type type, Type implementation)
        {
            bindings[type] = implementation;
        }

        public T Get<T>()
        {
            return (T)Get(typeof(T));
        }

        public object Get(Type type)
        {
            object instance;
            if (instances.TryGetValue(type, out instance))
            {
                return instance;
            }

            Type implementation;
            if (bindings.TryGetValue(type, out implementation))
            {
                instance = Get(implementation);
                instances[type] = instance;
                return instance;
            }

            if (type.IsInterface || type.IsAbstract || typeof(UnityEngine.Object).IsAssignableFrom(type))
            {
                throw new InvalidOperationException("GameContext: nothing is bound for " + type.FullName);
            }

            return Create(type);
        }

        /// <summary>
        /// Fills every writable property marked [Inject] of the target.
        /// </summary>
        public void Inject(object target)
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (PropertyInfo property in target.GetType().GetProperties(flags))
            {
                if (property.CanWrite && property.IsDefined(typeof(Inject), true))
                {
                    property.SetValue(target, Get(property.PropertyType));
                }
            }
        }

        private object Create(Type type)
        {
            // The constructor with the most parameters; each parameter is resolved here too.
            ConstructorInfo chosen = null;
            foreach (ConstructorInfo constructor in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (chosen == null || constructor.GetParameters().Length > chosen.GetParameters().Length)
                {
                    chosen = constructor;
                }
            }

            if (chosen == null)
            {
                throw new InvalidOperationException("GameContext: " + type.FullName + " has no constructor");
            }

            ParameterInfo[] parameters = chosen.GetParameters();
            object[] arguments = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                arguments[i] = Get(parameters[i].ParameterType);
            }

            object instance = chosen.Invoke(arguments);
            instances[type] = instance;
            Inject(instance);

            GameDataFile data = (GameDataFile)instances[typeof(GameDataFile)];
            IConfigSection section = instance as IConfigSection;
            if (section != null)
            {
                section.Read(data.Section(type.Name));
            }
            else if (type.Name.EndsWith("ConfigModel"))
            {
                data.FillFields(instance, type.Name);
            }

            return instance;
        }
    }

    /// <summary>
    /// A config model of the framework: it reads the data file's object named after its type.
    /// </summary>
    internal interface IConfigSection
    {
        void Read(JsonData section);
    }

    /// <summary>
    /// The game's data file, GameData.json beside the program.
    /// </summary>
    internal class GameDataFile
    {
        internal const string FileName = "GameData.json";

        private readonly JsonData root;

        private GameDataFile(JsonData root)
        {
            this.root = root;
        }

        internal static string FilePath
        {
            get { return Path.Combine(AppContext.BaseDirectory, FileName); }
        }

        internal static GameDataFile Load()
        {
            if (!File.Exists(FilePath))
            {
                throw new FileNotFoundException("The game's data file is missing", FilePath);
            }

            return new GameDataFile(JsonMapper.ToObject(File.ReadAllText(FilePath)));
        }

        /// <summary>
        /// The object or value under the key, or null when the file has none.
        /// </summary>
        internal JsonData Section(string name)
        {
            return root.Keys.Contains(name) ? root[name] : null;
        }

        /// <summary>
        /// Sets each public field of the target that the data file's object of that name holds,
        /// converted to the field's type.
        /// </summary>
        internal void FillFields(object target, string name)
        {
            JsonData section = Section(name);
            if (section == null)
            {
                throw new InvalidDataException(FileName + " has no object \"" + name + "\"");
            }

            foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (section.Keys.Contains(field.Name))
                {
                    field.SetValue(target, Convert.ChangeType(Plain(section[field.Name]), field.FieldType));
                }
            }
        }

        internal static object Plain(JsonData value)
        {
            if (value.IsInt)
            {
                return (int)value;
            }

            if (value.IsLong)
            {
                return (long)value;
            }

            if (value.IsDouble)
            {
                return (double)value;
            }

            if (value.IsBoolean)
            {
                return (bool)value;
            }

            return (string)value;
        }
    }
}
