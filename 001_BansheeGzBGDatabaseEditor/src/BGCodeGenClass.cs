/*
 * Models one C# class or struct, with its constants, nested types, fields and properties,
 * constructors, methods, attributes and imports, and renders it to source text through a
 * BGCodeGenBuilder. Callers set the public flags and names, register members with the Add
 * overloads, and then call Build or ToCSharpContent. Build writes the using lines and an optional
 * namespace, and BuildInternal then emits the members in a fixed group order. Method and Property
 * run their body delegates once into a static scratch builder to measure the output, then again
 * into the real builder, so those delegates must write the same lines on every call. UpToDate
 * walks the same model through reflection to check whether a compiled type already matches it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BansheeGz.BGDatabase;
using JetBrains.Annotations;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCodeGenClass
    {
        #region difinitions

        /// <summary>
        /// Drives the modifier word that AccessLevelToString emits for constructors and methods.
        /// </summary>
        public enum AccessLevel
        {
            Public,
            Package,
            Protected,
            Private
        }

        /// <summary>
        /// One parameter of a generated constructor or method. Type holds source text, which is
        /// also matched against reflected parameter types by IsTypeMatch.
        /// </summary>
        public class MethodArg
        {
            public readonly string Type;
            public readonly string Name;
            public string DefaultValue;

            public MethodArg(string name, string type)
            {
                Name = name;
                Type = type;
            }

            private string AsString()
            {
                // For example, Type "int", Name "count" and DefaultValue "0" give "int count=0".
                // DefaultValue is written verbatim, so a string default must carry its own quotes.
                return Type + " " + Name + (DefaultValue == null ? "" : "=" + DefaultValue);
            }

            /// <summary>
            /// Joins the arguments with ", ". A null or empty array gives "", which yields an empty
            /// "()" in a declaration.
            /// </summary>
            public static string ParamsAsString(params MethodArg[] args)
            {
                var result = "";
                if (args == null || args.Length == 0) return result;
                for (var i = 0; i < args.Length; i++)
                {
                    var arg = args[i];
                    if (i > 0) result += ", ";
                    result += arg.AsString();
                }

                return result;
            }
        }

        public class Constructor
        {
            /// <summary>
            /// Kept in declaration order, which is also the order AssignFields uses for its
            /// assignments.
            /// </summary>
            private readonly MethodArg[] args;
            /// <summary>
            /// Text written after " : ", such as a base or this call.
            /// </summary>
            public string Extends;
            public Action<BGCodeGenBuilder.BuilderI> Body;
            public bool AssignFields;
            public AccessLevel AccessLevel;

            public Constructor(params MethodArg[] args)
            {
                this.args = args;
            }

            public void Build(string className, BGCodeGenBuilder.BuilderI builder)
            {
                // With no field assignments and no body, the constructor is closed on the same
                // line with " {}" and no brace block is opened.
                var emptyBody = (!AssignFields && Body == null);
                // The $ markers are filled by the following arguments in order. For example,
                // Public, class "Foo", args (int a) and Extends "base(a)" give "public Foo(int a)
                // : base(a)".
                builder.AppendLine("$ $($)$" + (emptyBody ? " {}" : ""), AccessLevelToString(AccessLevel), className, MethodArg.ParamsAsString(args), Extends == null ? "" : " : " + Extends);

                if (emptyBody) return;

                using (builder.Braces)
                {
                    if (AssignFields)
                    {
                        // Writes "this.a=a;" for each argument, so a field with the same name as
                        // each argument must exist on the generated class.
                        foreach (var methodArg in args) builder.AppendLine("this.$=$;", methodArg.Name, methodArg.Name);
                    }

                    // Runs after the assignments, so the body can rely on the fields already being
                    // set.
                    Body?.Invoke(builder);
                }
            }

            /// <summary>
            /// A constructor counts as present when any instance constructor has the same parameter
            /// count and types in order. Access level and Extends are not compared.
            /// </summary>
            public bool Available(Type type)
            {
                // Public and non-public instance constructors are searched.
                var constructors = type.GetConstructors(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                foreach (var constructorInfo in constructors)
                {
                    var parameters = constructorInfo.GetParameters();
                    // Parameter names are not compared, only parameter types.
                    if (AreParametersMatch(args, parameters)) return true;
                }

                return false;
            }
        }

        public class Attribute
        {
            public string Name;
            public string Value;

            public Attribute(string name, string value = null)
            {
                Name = name;
                Value = value;
            }

            /// <summary>
            /// Name "Serializable" gives "[Serializable]"; adding Value "true" gives
            /// "[Serializable(true)]", with Value written verbatim.
            /// </summary>
            public void Build(BGCodeGenBuilder.BuilderI builder)
            {
                if (Value != null)
                    builder.AppendLine("[$($)]", Name, Value);
                else builder.AppendLine("[$]", Name);
            }
        }

        public class Method
        {
            private readonly string name;
            private readonly string returnType;
            private readonly MethodArg[] args;
            private readonly Action<BGCodeGenBuilder.BuilderI> body;
            /// <summary>
            /// Written as "override " before the return type.
            /// </summary>
            public bool IsOverride;
            /// <summary>
            /// Also picks static rather than instance lookup in Available.
            /// </summary>
            public bool isStatic;
            public AccessLevel AccessLevel;
            /// <summary>
            /// Forces a brace body even when the content is one line.
            /// </summary>
            public bool DoNotUseExpressionBody;
            /// <summary>
            /// Forces an expression body whatever the content length, so GetOneLineGetContent
            /// flattens a multi-line body into one string.
            /// </summary>
            public bool UseExpressionBody;
            private List<GenericParameter> genericParameters;

            public Method(string name, string returnType, Action<BGCodeGenBuilder.BuilderI> body,
                params MethodArg[] args)
            {
                this.name = name;
                this.returnType = returnType;
                this.args = args;
                this.body = body;
            }

            /// <summary>
            /// Shared by every Method instance and cleared on each Build. It is used only to count
            /// and inspect the lines the body would write.
            /// </summary>
            private static readonly BGCodeGenBuilder ContentBuilder = new BGCodeGenBuilder();

            public void Build(BGCodeGenBuilder.BuilderI builder)
            {
                ContentBuilder.Clear();
                // This first run of the body only measures it. The body runs a second time below,
                // either on the brace path or indirectly through the inline text.
                body.Invoke(ContentBuilder);

                // An expression body is used when it is forced, or when the body writes exactly
                // one line, it is not blocked, and either the method returns void or the line
                // holds neither "=" nor "if ". For example, a single line "return x;" in an int
                // method becomes "public int Foo() => x;".
                if (UseExpressionBody || ContentBuilder.LinesCount == 1 && !DoNotUseExpressionBody &&
                    (returnType == "void" || !(ContentBuilder.Has("=") || ContentBuilder.Has("if "))))
                {
                    // Strips a leading "return " so the inline text reads as an expression. The
                    // trailing ";" is kept and closes the declaration.
                    var inline = GetOneLineGetContent(ContentBuilder);
                    AddDeclaration(builder, " => " + inline);
                }
                else
                {
                    AddDeclaration(builder);
                    using (builder.Braces)
                    {
                        // Invoked against the real builder so the lines get its indentation inside
                        // the braces.
                        body.Invoke(builder);
                    }
                }
            }

            /// <summary>
            /// toAppend carries " =&gt; expression" for inline bodies, or nothing when a brace
            /// block follows.
            /// </summary>
            private void AddDeclaration(BGCodeGenBuilder.BuilderI builder, string toAppend = "")
            {
                if (genericParameters == null || genericParameters.Count == 0)
                {
                    // For example, Public, static, "int" and "Get" with no arguments give "public
                    // static int Get()". A null returnType is written as "void". Package access
                    // gives an empty modifier, so the member takes the language default.
                    builder.AppendLine("$ $$$ $($)$", AccessLevelToString(AccessLevel), IsOverride ? "override " : "", isStatic ? "static " : "",
                        returnType ?? "void", name, MethodArg.ParamsAsString(args), toAppend);
                }
                else
                {
                    // The generic branch builds the text by hand so the type-parameter list can
                    // sit between the name and the parentheses. For example, parameter "T" gives
                    // "public T Get<T>(int a)".
                    var line = BGUtil.Format("$ $$$ $", AccessLevelToString(AccessLevel), IsOverride ? "override " : "", isStatic ? "static " : "", returnType ?? "void", name);

                    line += "<";
                    for (var i = 0; i < genericParameters.Count; i++)
                    {
                        var genericParameter = genericParameters[i];
                        if (i != 0) line += ", ";
                        line +=genericParameter.name;
                    }
                    line += ">";

                    line += BGUtil.Format("($)$", MethodArg.ParamsAsString(args), toAppend);

                    builder.AppendLine(line);
                }
            }
 
            /// <summary>
            /// Searches public and non-public methods with the static or instance flag taken from
            /// isStatic. Generic parameters are not compared.
            /// </summary>
            public bool Available(Type type)
            {
                var noArgs = args == null || args.Length == 0;
                var flags = BindingFlags.NonPublic | BindingFlags.Public |
                            (isStatic ? BindingFlags.Static : BindingFlags.Instance);
                var methods = type.GetMethods(flags);
                foreach (var methodInfo in methods)
                {
                    var parameters = methodInfo.GetParameters();
                    // A match needs the same name, the same parameter count and types in order,
                    // and the same return type.
                    if (methodInfo.Name != name || !AreParametersMatch(args, parameters) || !IsTypeMatchWithVoid(returnType ?? "void", methodInfo.ReturnType)) continue;
                    return true;
                }

                return false;
            }

            /// <summary>
            /// The list is created on first use, so a method with no generic parameters keeps it
            /// null, and AddDeclaration treats null and empty the same way.
            /// </summary>
            public void Add(GenericParameter genericParameter)
            {
                genericParameters = genericParameters ?? new List<GenericParameter>();
                genericParameters.Add(genericParameter);
            }
        }

        /// <summary>
        /// Only its name is emitted, with no constraints.
        /// </summary>
        public class GenericParameter
        {
            public readonly string name;

            public GenericParameter(string name)
            {
                this.name = name;
            }
        }

        /// <summary>
        /// Emitted as a const declaration and never checked by UpToDate.
        /// </summary>
        public class Constant
        {
            public bool IsPublic;
            public bool IsNew;
            public readonly string Name;
            public string Type;
            public string Value;

            public Constant(string name, string type, string value)
            {
                Name = name;
                Type = type;
                Value = value;
            }

            public void Build(BGCodeGenBuilder.BuilderI builder)
            {
                // For example, IsPublic, IsNew, "int", "Max" and "5" give "public new const int
                // Max = 5;". Value is written verbatim, so a string constant needs quotes inside
                // Value.
                builder.AppendLine("$$ const $ $ = $;", IsPublic ? "public" : "private", IsNew ? " new" : "", Type, Name, Value);
            }
        }

        /// <summary>
        /// Describes a backing field, a property or both together. A field is emitted when
        /// VariableName is set, and a property when Getter or Setter is set.
        /// </summary>
        public class Property
        {
            /// <summary>
            /// Applied only to the field line, never to the property.
            /// </summary>
            public List<Attribute> Attributes = new List<Attribute>();
            public bool IsStatic;
            /// <summary>
            /// Governs only the field line; the property declaration is always written as public.
            /// </summary>
            public bool IsPublic;
            public bool IsVirtual;
            /// <summary>
            /// Applies only to the field line.
            /// </summary>
            public bool IsReadOnly;
            public bool IsOverride;
            public bool IsNew;
            public string Type;
            public string Comment;

            public Action<BGCodeGenBuilder.BuilderI> Getter;
            public Action<BGCodeGenBuilder.BuilderI> Setter;

            #region props or fields 

            public string ProperyName;
            /// <summary>
            /// Initializer text written after " = " on the field, verbatim.
            /// </summary>
            public string VariableValue;

            #endregion

            public string VariableName;
            /// <summary>
            /// Runs before anything else in Build and writes straight into the target builder.
            /// </summary>
            public Action<BGCodeGenBuilder.BuilderI> PreBuild;

            /// <summary>
            /// Static scratch builders shared by every Property instance. They are cleared before
            /// each use and only measure the accessor output.
            /// </summary>
            private static readonly BGCodeGenBuilder GetterBuilder = new BGCodeGenBuilder();
            private static readonly BGCodeGenBuilder SetterBuilder = new BGCodeGenBuilder();

            public void Build(BGCodeGenBuilder.BuilderI builder)
            {
                PreBuild?.Invoke(builder);
                #region field    

                if (!string.IsNullOrEmpty(VariableName))
                {
                    // Attributes are written only when there is a field line to attach them to.
                    if (!BGUtil.IsEmpty(Attributes))
                    {
                        foreach (var attribute in Attributes)
                        {
                            attribute.Build(builder);
                        }
                    }

                    // For example, private, readonly, "int", "_count" and "0" give "private
                    // readonly int _count = 0;".
                    builder.AppendLine("$$$ $ $$;", IsPublic ? "public" : "private", IsStatic ? " static" : "",
                        IsReadOnly ? " readonly" : "", Type, VariableName, VariableValue != null ? " = " + VariableValue : "");
                }

                #endregion

                #region property

                if (Getter != null || Setter != null)
                {
                    GetterBuilder.Clear();
                    SetterBuilder.Clear();
                    // Each accessor runs once here to count its lines, and again below on the
                    // multi-line path.
                    Getter?.Invoke(GetterBuilder);
                    Setter?.Invoke(SetterBuilder);

                    // The summary comment precedes the property declaration, not the field.
                    BuildComment(builder, Comment);

                    var isGetOneLine = GetterBuilder.LinesCount == 1;
                    var isSetOneLine = SetterBuilder.LinesCount == 1;

                    // A one-line getter with no setter becomes an expression-bodied property. For
                    // example, a getter writing "return _x;" gives "public int X => _x;".
                    if (isGetOneLine && Setter == null)
                    {
                        var inline = GetOneLineGetContent(GetterBuilder);
                        AddDeclaration(builder, " => " + inline);
                    }
                    else
                    {
                        AddDeclaration(builder);

                        using (builder.Braces)
                        {
                            if (Getter != null)
                            {
                                if (isGetOneLine)
                                {
                                    // A one-line getter inside a setter-bearing property uses the
                                    // "get => expr" form with "return " stripped.
                                    builder.AppendLine("get => $", GetOneLineGetContent(GetterBuilder));
                                }
                                else
                                {
                                    builder.AppendLine("get");
                                    using (builder.Braces)
                                    {
                                        // The blank line is written inside the getter braces
                                        // before the getter's own lines.
                                        builder.AppendLine();
                                        Getter.Invoke(builder);
                                    }
                                }
                            }

                            if (Setter != null)
                            {
                                if (isSetOneLine)
                                {
                                    // The setter line is kept whole, since only whitespace and
                                    // line endings are trimmed and no "return " is stripped.
                                    builder.AppendLine("set => $", GetOneLineSetContent(SetterBuilder));
                                }
                                else
                                {
                                    builder.AppendLine("set");
                                    using (builder.Braces)
                                    {
                                        Setter.Invoke(builder);
                                    }
                                }
                            }
                        }
                    }
                }

                #endregion
            }

            private void AddDeclaration(BGCodeGenBuilder.BuilderI builder, string toAppend = "")
            {
                // For example, IsNew, IsVirtual, "int" and "X" give "public new virtual int X".
                // toAppend adds the expression body when there is one.
                builder.AppendLine("public$$$$ $ $$", IsNew ? " new" : "", IsStatic ? " static" : "", IsVirtual ? " virtual" : "", IsOverride ? " override" : "", Type, ProperyName, toAppend);
            }

            /// <summary>
            /// Each part that Build would emit must exist on the compiled type with a matching
            /// type. A part that Build would not emit is not checked.
            /// </summary>
            public bool Available(Type type)
            {
                BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public |
                                     (IsStatic ? BindingFlags.Static : BindingFlags.Instance);

                if (!string.IsNullOrEmpty(VariableName))
                {
                    var field = type.GetField(VariableName, flags);
                    if (field == null) return false;
                    if (!IsTypeMatchWithVoid(Type, field.FieldType)) return false;
                }

                if (Getter != null || Setter != null)
                {
                    // The lookup is by ProperyName with the same static or instance flags as the
                    // field.
                    var propertyInfo = type.GetProperty(ProperyName, flags);
                    if (propertyInfo == null) return false;

                    if (!IsTypeMatchWithVoid(Type, propertyInfo.PropertyType)) return false;

                    if (Getter != null)
                    {
                        // GetGetMethod without arguments returns only a public accessor, so a
                        // non-public getter counts as missing. The setter check below works the
                        // same way.
                        var methodInfo = propertyInfo.GetGetMethod();
                        if (methodInfo == null) return false;
                    }

                    if (Setter != null)
                    {
                        var methodInfo = propertyInfo.GetSetMethod();
                        if (methodInfo == null) return false;
                    }
                }

                return true;
            }

           
        }

        #endregion


        #region fields 

        /// <summary>
        /// Each member list is emitted in insertion order within its group by BuildInternal.
        /// </summary>
        private readonly List<Constant> constants = new List<Constant>();
        private readonly List<Property> fields = new List<Property>();
        /// <summary>
        /// Nested models are built inside this class's braces, and UpToDate checks each one on its
        /// own.
        /// </summary>
        private readonly List<BGCodeGenClass> nestedTypes = new List<BGCodeGenClass>();
        private readonly List<Method> methods = new List<Method>();
        private readonly List<Constructor> constructors = new List<Constructor>();
        private readonly List<Attribute> attributes = new List<Attribute>();

        public string Package;
        /// <summary>
        /// Namespaces written as using lines, together with those added through AddImport.
        /// </summary>
        public string[] Imports;

        private readonly List<string> additionalImports = new List<string>();

        public bool IsPartial;
        public bool IsStruct;
        public bool IsStatic;
        public string ClassName;
        public string Extends;
        public string Comment;

        /// <summary>
        /// True only when the compiled type exists and its direct base type name equals Extends
        /// exactly, or Object when Extends is null. Extends is compared as a plain name, so a value holding a namespace, a generic
        /// type or an added interface list will not match.
        /// </summary>
        public bool UpToDate
        {
            get
            {
                var className = (string.IsNullOrEmpty(Package) ? "" : Package + ".") + ClassName;

                var systemType = BGUtil.GetType(className);
                if (systemType == null) return false;

                var extendsName = systemType.BaseType?.Name;
                if (!string.Equals(extendsName, Extends ?? "Object")) return false;

                if (nestedTypes.Count > 0)
                {
                    foreach (var bgCodeGenClass in nestedTypes)
                    {
                        if (!bgCodeGenClass.UpToDate) return false;
                    }
                }

                if (constructors.Count > 0)
                {
                    foreach (var constructor in constructors)
                    {
                        if (!constructor.Available(systemType)) return false;
                    }
                }

                if (methods.Count > 0)
                {
                    foreach (var method in methods)
                    {
                        if (!method.Available(systemType)) return false;
                    }
                }

                if (fields.Count > 0)
                {
                    foreach (var method in fields)
                    {
                        if (!method.Available(systemType)) return false;
                    }
                }

                return true;
            }
        }

        public HashSet<string> AllImport
        {
            get
            {
                // Null when there is nothing to import, which tells Build to skip the using loop.
                if (Imports == null && additionalImports.Count == 0) return null;
                var result = new List<string>();
                if (Imports != null)
                    result.AddRange(Imports);

                if (additionalImports.Count != 0)
                    result.AddRange(additionalImports);

                // The set drops duplicates between Imports and additionalImports, so each
                // namespace is written once.
                return new HashSet<string>(result);
            }
        }

        /// <summary>
        /// Hooks for subclasses. PreBuild runs before the using lines and PostBuild after the
        /// namespace block closes.
        /// </summary>
        protected Action<BGCodeGenBuilder.BuilderI> PreBuild;
        protected Action<BGCodeGenBuilder.BuilderI> PostBuild;

        #endregion

        #region contructors 

        public BGCodeGenClass(string className)
        {
            ClassName = className;
        }

        /// <summary>
        /// Leaves ClassName null so a subclass can set it before Build is called.
        /// </summary>
        protected BGCodeGenClass() : this(null)
        {
        }

        #endregion

        #region code generation 

        public string ToCSharpContent()
        {
            // Passing null makes Build create a fresh builder and add the header banner.
            return Build(null).Content;
        }

        public BGCodeGenBuilder.BuilderI Build(BGCodeGenBuilder.BuilderI builder)
        {
            // Only a builder created here counts as independent. Nested models reuse the outer
            // builder, so they get no banner but still run their own hooks and import lines.
            bool independent = false;
            if (builder == null)
            {
                independent = true;
                builder = new BGCodeGenBuilder();
            }

            PreBuild?.Invoke(builder);

            var allImport = AllImport;
            if (allImport != null && allImport.Count > 0)
            {
                foreach (var import in allImport)
                {
                    builder.AppendLine("using $;", import);
                }
            }

            builder.AppendLine();


            if (independent)
            {
                builder.AppendLine("//=============================================================");
                builder.AppendLine("//||                   Generated by BansheeGz Code Generator ||");
                builder.AppendLine("//=============================================================");
                builder.AppendLine();
            }

            // Without a Package the class is written at top level; otherwise it is wrapped in a
            // namespace block.
            if (string.IsNullOrEmpty(Package))
            {
                BuildInternal(builder);
            }
            else
            {
                builder.AppendLine("namespace $", Package);
                using (builder.Braces)
                {
                    BuildInternal(builder);
                }
            }

            PostBuild?.Invoke(builder);
            return builder;
        }

        /// <summary>
        /// Subclasses may override this to emit something other than a class or struct inside the
        /// same namespace and import framing.
        /// </summary>
        protected virtual void BuildInternal(BGCodeGenBuilder.BuilderI builder)
        {
            BuildComment(builder, Comment);

            if (!BGUtil.IsEmpty(attributes))
            {
                foreach (var attribute in attributes)
                {
                    attribute.Build(builder);
                }
            }

            // The type is always public. For example, IsPartial, "Foo" and Extends "Base" give
            // "public partial class Foo : Base".
            builder.AppendLine("public $$$ $$", IsPartial ? "partial " : "", IsStatic ? "static " : "", IsStruct ? "struct" : "class", ClassName,
                Extends == null ? "" : " : " + Extends);

            using (builder.Braces)
            {
                // Group order is fixed: constants, nested types, fields and properties,
                // constructors, then methods, whatever order they were added in.
                foreach (var constant in constants)
                {
                    constant.Build(builder);
                }

                foreach (var nestedType in nestedTypes)
                {
                    nestedType.Build(builder);
                }

                foreach (var field in fields)
                {
                    field.Build(builder);
                }

                foreach (var constructor in constructors)
                {
                    // Constructors take their name from ClassName, so it must be set before Build.
                    constructor.Build(ClassName, builder);
                }

                foreach (var method in methods)
                {
                    method.Build(builder);
                }
            }
        }

        #endregion

        #region methods and others 

        public void Add([NotNull] Method method)
        {
            methods.Add(method);
        }

        public void Add([NotNull] Constant constant)
        {
            constants.Add(constant);
        }

        public void Add([NotNull] Property field)
        {
            fields.Add(field);
        }

        public void Add([NotNull] Property field, int index)
        {
            // Inserts at a position within the fields list only, as List.Insert does, and throws
            // if index is outside 0..Count.
            fields.Insert(index, field);
        }

        public void Add([NotNull] Constructor constructor)
        {
            constructors.Add(constructor);
        }

        public void Add([NotNull] Attribute attribute)
        {
            attributes.Add(attribute);
        }

        public void Add([NotNull] BGCodeGenClass nestedType)
        {
            nestedTypes.Add(nestedType);
        }

        public void AddImport(string import)
        {
            additionalImports.Add(import);
        }

        /// <summary>
        /// The first interface becomes Extends, and each later one is appended after ", ", so a
        /// base class must be set before interfaces are added.
        /// </summary>
        public void Add([NotNull] BGCodeGenInterface implementedInterface)
        {
            if (string.IsNullOrEmpty(this.Extends)) this.Extends = implementedInterface.InterfaceName;
            else this.Extends += ", " + implementedInterface.InterfaceName;
        }

        public void ClearImport()
        {
            // Clears both import sources, so AllImport returns null afterwards until new ones are
            // added.
            Imports = null;
            additionalImports.Clear();
        }

        /// <summary>
        /// Returns the first entry whose ProperyName equals name, or null. Field-only entries have
        /// no ProperyName and never match a non-null name.
        /// </summary>
        public Property GetProperty(string name)
        {
            foreach (var property in fields)
            {
                if (string.Equals(property.ProperyName, name)) return property;
            }

            return null;
        }

        #endregion


        #region utility

        public static string AccessLevelToString(AccessLevel level)
        {
            switch (level)
            {
                case AccessLevel.Public:
                    return "public";
                case AccessLevel.Package:
                    // Package maps to no keyword, so the declaration falls back to the language
                    // default access.
                    return "";
                case AccessLevel.Protected:
                    return "protected";
                case AccessLevel.Private:
                    return "private";
                default:
                    throw new ArgumentOutOfRangeException(nameof(level));
            }
        }

        public static string GenericPredicate(string type)
        {
            return Generic("Predicate", type);
        }

        public static string GenericList(string type)
        {
            // nameof(List<int>) yields "List", so GenericList("int") gives "List<int>".
            return Generic(nameof(List<int>), type);
        }

        public static string GenericComparison(string type)
        {
            return Generic("Comparison", type);
        }

        public static string GenericAction(string type)
        {
            return Generic(nameof(Action), type);
        }

        public static string Generic(string genericClass, string genericParameter)
        {
            return $"{genericClass}<{genericParameter}>";
        }

        /// <summary>
        /// True when both sides are empty, or when the counts are equal and each type matches at
        /// the same position. It is used for both constructors and methods.
        /// </summary>
        private static bool AreParametersMatch(MethodArg[] args, ParameterInfo[] parameters)
        {
            var noArgs = args == null || args.Length == 0;
            var noParameters = parameters.Length == 0;
            if (noParameters && noArgs) return true;
            if (noParameters || noArgs) return false;

            if (args.Length != parameters.Length) return false;
            var result = true;
            for (int i = 0; i < parameters.Length; i++)
            {
                var parameterInfo = parameters[i];
                var arg = args[i];
                if (!IsTypeMatch(arg.Type, parameterInfo.ParameterType))
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Maps C# keyword aliases to the CLR Type.Name they compare against. For example, "float"
        /// becomes "Single".
        /// </summary>
        private static readonly Dictionary<string, string> KeywordTypes = new Dictionary<string, string>
        {
            {"bool", "Boolean"}, {"byte", "Byte"}, {"sbyte", "SByte"}, {"char", "Char"},
            {"decimal", "Decimal"}, {"double", "Double"}, {"float", "Single"}, {"int", "Int32"},
            {"uint", "UInt32"}, {"long", "Int64"}, {"ulong", "UInt64"}, {"short", "Int16"},
            {"ushort", "UInt16"}, {"object", "Object"}, {"string", "String"}
        };

        private static bool IsTypeMatch(string stringType, Type type1)
        {
            // Type.Name carries no namespace; for a nested type it is only the inner name.
            var typeName = type1.Name;
            string keywordType;
            if (KeywordTypes.TryGetValue(stringType, out keywordType)) stringType = keywordType;
            // A written type may carry a namespace. For example, "System.Int32" matches Int32
            // because it ends with ".Int32". C# aliases like "int" are mapped to their CLR names
            // first; generic names like "List`1" do not match.
            if (stringType.Length > typeName.Length) return stringType.EndsWith(typeName) && stringType[stringType.Length - typeName.Length - 1] == '.';

            return stringType.Equals(typeName);
        }

        private static bool IsTypeMatchWithVoid(string stringType, Type type1)
        {
            // A void reflected type matches only the literal "void"; otherwise "void" falls
            // through to IsTypeMatch and matches no real type name.
            if (type1 == typeof(void)) return string.Equals(stringType, "void");
            return IsTypeMatch(stringType, type1);
        }

        private static string GetOneLineSetContent(BGCodeGenBuilder setterBuilder)
        {
            var contentTrim = setterBuilder.Content.Trim();

            //remove new line symbol
            contentTrim = RemoveNewLineSymbol(contentTrim);
            return contentTrim;
        }

        private static string GetOneLineGetContent(BGCodeGenBuilder getterBuilder)
        {
            // Trim also removes line endings at both ends.
            var contentTrim = getterBuilder.Content.Trim();

            //remove 'return'
            if (contentTrim.StartsWith("return ")) contentTrim = contentTrim.Substring("return ".Length);

            //remove new line symbol
            contentTrim = RemoveNewLineSymbol(contentTrim);
            return contentTrim;
        }

        /// <summary>
        /// Removes a single trailing Environment.NewLine if one is still present.
        /// </summary>
        private static string RemoveNewLineSymbol(string content)
        {
            //remove new line symbol
            if (content.EndsWith(Environment.NewLine))
                content = content.Substring(0, content.Length - Environment.NewLine.Length);
            return content;
        }

        public static void BuildComment(BGCodeGenBuilder.BuilderI builder, string comment)
        {
            if (string.IsNullOrEmpty(comment)) return;
            // Any "]]>" in the text would end the CDATA section early, so it is removed before the
            // text is wrapped.
            var replaced = comment.Replace("]]>", "");
            builder.AppendLine("/**<summary><![CDATA[");
            builder.AppendLine(replaced);
            builder.AppendLine("]]></summary>*/");
        }

        #endregion
    }
}
