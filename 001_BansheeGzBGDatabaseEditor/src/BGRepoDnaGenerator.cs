/*
 * Generates one C# source file from the current repository's metas: a partial repository class
 * extending BGDna and, for each meta, a partial class extending BGDnaMeta with one BGDnaField<T>
 * per field. CheckInputErrors validates the settings before GenerateInternal writes the file and
 * imports it or records its path. The repository class holds a lazily created static instance
 * whose constructor builds every meta object, and static per-meta properties reach those objects
 * through that instance.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor {
	public class BGRepoDnaGenerator : BGCodeGeneratorWithSettingsA {
		public const string InstanceVariableName = "i_n_s_t_a_n_c_e";

		public override string Name {
			get { return "Dna generator"; }
		}

		public override BGCodeGenModel Settings {
			get { return BGSettingsEditor.Model.CodeGenRepoDna; }
		}

		public string RepoClass {
			get { return RepoSettings.RepoClass; }
		}

		public string InstanceName {
			get { return RepoSettings.InstanceName; }
		}

		public BGCodeGenDnaModel RepoSettings {
			get { return (BGCodeGenDnaModel) Settings; }
		}

		public string SourceFile {
			get { return BGEditorUtility.GetAbsolutePath(RepoSettings.SourceFile); }
		}

		public override void CheckInputErrors(bool batch, bool checkCrossErrors) {
			BGEditorUtility.Throw(string.IsNullOrEmpty(RepoSettings.RepoClass), "Repository class is not set");
			BGEditorUtility.Throw(string.IsNullOrEmpty(RepoSettings.InstanceName), " Instance name is not defined");
			// The generated instance property's backing field uses this reserved name, so the
			// instance name may not equal it, nor any meta name, since the repository class also
			// gets one static property per meta.
			BGEditorUtility.Throw(RepoSettings.InstanceName.Equals(InstanceVariableName), " Instance name [$] is reserved",
				InstanceVariableName);
			BGEditorUtility.Throw(BGRepo.I.FindMeta(entity => entity.Name.Equals(RepoSettings.InstanceName)) != null,
				" Instance name can not be the same as one of the meta's name");

			// Accepts an identifier or a dot-separated chain of them: Db and My.Db pass, 1Db and
			// Db. fail.
			BGEditorUtility.Throw(
				!Regex.Match(RepoSettings.InstanceName, @"^[a-zA-Z_]\w*(\.[a-zA-Z_]\w*)*$").Success,
				" Instance name is not a valid C# field name");


			BGEditorUtility.Throw(string.IsNullOrEmpty(RepoSettings.SourceFile), " Source File is not defined");
			BGEditorUtility.Throw(!Directory.Exists(Path.GetDirectoryName(SourceFile)),
				" Folder for source file does not exist");
			base.CheckInputErrors(batch, checkCrossErrors);
		}

		protected override void GenerateInternal(BGCodeGeneratorIContext context) {
			var classes = new BGCodeGenClasses(Settings.Package, "System", "System.Collections.Generic", "BansheeGz.BGDatabase");
			classes.AddPragmaWarning(414);

			//repo
			classes.AddClass(GetRepoBuilder());

			//meta
			BGRepo.I.ForEachMeta(meta => { classes.AddClass(GetMetaBuilder(meta)); });

			File.WriteAllText(SourceFile, classes.ToCSharpContent());

			// Without a path list the asset is imported at once; with one, the path is only
			// collected and importing is left to the owner of the list.
			if (context.paths == null)
				AssetDatabase.ImportAsset(RepoSettings.SourceFile);
			else context.paths.Add(RepoSettings.SourceFile);
		}

		//------------------ repo
		protected virtual BGCodeGenClass GetRepoBuilder() {
			var repoClass = RepoClass;

			BGCodeGenClass builder = new BGCodeGenClass(repoClass) {IsPartial = true, Extends = "BGDna"};

			//instance
			builder.Add(new BGCodeGenClass.Property {
				IsStatic = true,
				VariableName = InstanceVariableName,
				Type = repoClass,
				ProperyName = InstanceName,
				Getter = (b) => {
					// The generated getter creates the instance on first access, binds it at once
					// and subscribes Bind to BGRepo.OnLoad so later loads bind it again.
					b.AppendLine("if ($==null)", InstanceVariableName);
					using (b.Braces) {
						b.AppendLine("$ = new $();", InstanceVariableName, repoClass);
						b.AppendLine("Bind(true);");
						b.AppendLine("BGRepo.OnLoad += Bind;");
					}
					b.AppendLine("return $;", InstanceVariableName);
				}
			});

			//bind
			builder.Add(new BGCodeGenClass.Method("Bind", null,
				b => { b.AppendLine("$.Bind(BGRepo.I);", InstanceVariableName, repoClass); }, new BGCodeGenClass.MethodArg("success", "bool")) {
				// Bind is static so the static getter can call it and it can be subscribed to the
				// static BGRepo.OnLoad event.
				isStatic = true
			});

			//meta properties
			BGRepo.I.ForEachMeta(meta => builder.Add(new BGCodeGenClass.Property {
				IsPublic = true,
				IsStatic = true,
				ProperyName = meta.Name,
				Type = GetMetaClass(meta),
				Getter = b => b.AppendLine("return $._$;", InstanceName, meta.Name)
			}));

			//meta vars
			BGRepo.I.ForEachMeta(meta => builder.Add(new BGCodeGenClass.Property {
				IsPublic = true,
				VariableName = "_" + meta.Name,
				Type = GetMetaClass(meta)
			}));

			//constructor

			builder.Add(new BGCodeGenClass.Constructor() {
				Body = b => {
					// The generated constructor creates each meta object, passing the repository,
					// into its _Name field; the static meta properties read these through the
					// instance name, so instance D and meta Hero give return D._Hero;.
					BGRepo.I.ForEachMeta(meta => { b.AppendLine("_$ = new $(this);", meta.Name, GetMetaClass(meta)); });
				}
			});
			return builder;
		}

		//------------------ meta
		protected BGCodeGenClass GetMetaBuilder(BGMetaEntity meta) {
			var metaClass = GetMetaClass(meta);

			BGCodeGenClass builder = new BGCodeGenClass(metaClass) {
				IsPartial = true,
				Extends = "BGDnaMeta"
			};
			// One public BGDnaField<T> per meta field, with T taken from GetValueType on the
			// field's value type.
			meta.ForEachField(field => {
				builder.Add(new BGCodeGenClass.Property {
					IsPublic = true,
					VariableName = GetFieldName(field),
					Type = BGCodeGenClass.Generic("BGDnaField", GetValueType(field.ValueType))
				});
			});

			builder.Add(new BGCodeGenClass.Constructor(new BGCodeGenClass.MethodArg("dna", "BGDna")) {
				Extends = "base(dna, \"" + meta.Name + "\")",
				Body = (b) => {
					// The meta class passes its meta name to the base constructor and creates each
					// field object bound to this meta by the field's name string.
					meta.ForEachField(field => {
						b.AppendLine("$ = new BGDnaField<$>(this, \"$\");", GetFieldName(field), GetValueType(field.ValueType),
							field.Name);
					});
				}
			});

			return builder;
		}
	}
}
