/*
 * Generates C# source for the multi-threading add-on. For each meta in the add-on's read-only
 * multi-threaded repo, it emits a partial struct that wraps a BGMTEntity. Each struct gets a typed
 * property per field and static query helpers that reach the repo through the meta's index. Fields
 * are routed through a static map from field type to builder: relation and nested fields are
 * wrapped as the related meta's struct, and any other field type uses the plain get/set builder.
 * The combined source overwrites the configured file, which is then imported at once or recorded
 * in the context's path list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BansheeGz.BGDatabase;
using BansheeGz.BGDatabase.Editor;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGMTGenerator : BGCodeGeneratorWithSettingsA
	{
		/// <summary>
		/// Looked up by the exact runtime type from field.GetType(), so a subclass of a mapped type
		/// does not match and gets the default builder.
		/// </summary>
		private static Dictionary<Type, BGMTGenerator.FieldBuilderA> type2builder;
		/// <summary>
		/// Registers the three special field types; every other field type falls through to
		/// FieldBuilderA.
		/// </summary>
		static BGMTGenerator()
		{
			type2builder = new Dictionary<Type, BGMTGenerator.FieldBuilderA>();
			type2builder.Add(typeof(BGMTFieldRelationSingle), new BGMTGenerator.FBRelationSingle());
			type2builder.Add(typeof(BGMTFieldRelationMultiple), new BGMTGenerator.FBRelationMultiple());
			type2builder.Add(typeof(BGMTFieldNested), new BGMTGenerator.FBNested());
		}
		public override string Name
		{
			get
			{
				return "Multi-threaded addon generator";
			}
		}
		public override BGCodeGenModel Settings
		{
			get
			{
				return BGSettingsEditor.Model.CodeGenMT;
			}
		}
		public BGCodeGenMTModel RepoSettings
		{
			get
			{
				// Narrows the shared settings to the multi-threaded model; the cast throws if
				// Settings returns another model type.
				return (BGCodeGenMTModel)Settings;
			}
		}
		public string SourceFile
		{
			get
			{
				// The resolved absolute path is used for Directory and File calls, while the
				// unresolved RepoSettings.SourceFile is what goes to the asset database or the
				// context path list.
				return BGEditorUtility.GetAbsolutePath(RepoSettings.SourceFile);
			}
		}
		public string GetMetaClass(BGMTMeta meta)
		{
			// A null prefix gives the bare name; otherwise it is prepended, e.g. prefix "MT" and
			// meta "Player" give "MTPlayer".
			if (Settings.ClassesNamePrefix == null)
			{
				return meta.Name;
			}
			return Settings.ClassesNamePrefix + meta.Name;
		}
		public string GetFieldName(BGMTField field)
		{
			// Same rule as class names: prefix "f_" and field "hp" give "f_hp".
			if (Settings.FieldsNamePrefix == null)
			{
				return field.Name;
			}
			return Settings.FieldsNamePrefix + field.Name;
		}
		public override void CheckInputErrors(bool batch, bool checkCrossErrors)
		{
			// The empty-setting check runs first, so the directory check below always works on a
			// defined path.
			BGEditorUtility.Throw(string.IsNullOrEmpty(RepoSettings.SourceFile), "Source File is not defined");
			BGEditorUtility.Throw(!Directory.Exists(Path.GetDirectoryName(SourceFile)), "Folder for source file does not exist: " + Path.GetDirectoryName(SourceFile));
			// The metas come from this add-on's service, so the add-on must be present in the
			// current repo.
			BGEditorUtility.Throw(!BGRepo.I.Addons.Has<BGAddonMT>(), "Multi-treading add-on is not turned on");
			base.CheckInputErrors(batch, checkCrossErrors);
		}
		protected override void GenerateInternal(BGCodeGeneratorIContext context)
		{
			BGCodeGenClasses classes = new BGCodeGenClasses(Settings.Package, new string[]
			{
				"System",
				"System.Collections.Generic",
				"BansheeGz.BGDatabase"
			});
			classes.AddPragmaWarning(414);
			BGAddonMT addon = BGRepo.I.Addons.Get<BGAddonMT>();
			// A service is created only to read its read-only repo, which holds the metas included
			// in the multi-threaded environment.
			BGMTService service = addon.CreateService();
			BGMTRepo repoReadOnly = service.RepoReadOnly;
			repoReadOnly.ForEachMeta(delegate(BGMTMeta meta)
			{
				classes.AddClass(GetMetaBuilder(meta));
			});
			// The whole file is rewritten on every run.
			File.WriteAllText(SourceFile, classes.ToCSharpContent());
			// With no path list, the file is imported right away. With one, the path is only added
			// to context.paths, and importing is left to the owner of that list.
			if (context.paths == null)
			{
				AssetDatabase.ImportAsset(RepoSettings.SourceFile);
				return;
			}
			context.paths.Add(RepoSettings.SourceFile);
		}
		/// <summary>
		/// Builds one partial struct per meta that holds only the entity e; every property and
		/// static helper delegates to e or to repo[meta.Index]. The meta index and field indexes
		/// are written into the output as literals, so the generated code matches the indexes that
		/// existed when it was generated.
		/// </summary>
		protected BGCodeGenClass GetMetaBuilder(BGMTMeta meta)
		{
			string className = GetMetaClass(meta);
			BGCodeGenClass builder = new BGCodeGenClass(className)
			{
				IsPartial = true,
				IsStruct = true
			};
			// Exposes the wrapped entity; the relation setters below read value.Value.Entity to
			// unwrap related structs.
			builder.Add(new BGCodeGenClass.Property
			{
				ProperyName = "Entity",
				VariableName = "e",
				Type = "BGMTEntity",
				IsReadOnly = true,
				Getter = delegate(BGCodeGenBuilder.BuilderI b)
				{
					b.AppendLine("return e;");
				}
			});
			meta.ForEachField(delegate(BGMTField field)
			{
				BGMTGenerator.FieldBuilderA fieldBuilderA;
				// Special builders handle their own output and may add nothing at all when the
				// related meta is missing.
				if (type2builder.TryGetValue(field.GetType(), out fieldBuilderA))
				{
					fieldBuilderA.Build(this, field, builder);
					return;
				}
				new BGMTGenerator.FieldBuilderA().Build(this, field, builder);
			});
			// The only constructor takes the entity, so every struct instance produced by the
			// helpers is a wrapper around an existing repo entity.
			builder.Add(new BGCodeGenClass.Constructor(new BGCodeGenClass.MethodArg[]
			{
				new BGCodeGenClass.MethodArg("e", "BGMTEntity")
			})
			{
				Body = delegate(BGCodeGenBuilder.BuilderI b)
				{
					b.AppendLine("this.e  = e;");
				}
			});
			builder.Add(new BGCodeGenClass.Method("Delete", "void", delegate(BGCodeGenBuilder.BuilderI b)
			{
				b.AppendLine("e.Delete();");
			}, new BGCodeGenClass.MethodArg[0]));
			// Static helper that converts struct-level filter and sort delegates into entity-level
			// ones. A null filter or sort stays null, so the repo applies none. For class
			// "MTPlayer" at meta index 2, the last line becomes "repo[2].ForEachEntity(e =>
			// action(new MTPlayer(e)), f, c);".
			builder.Add(new BGCodeGenClass.Method("ForEachEntity", "void", delegate(BGCodeGenBuilder.BuilderI b)
			{
				// Each "$" is filled from the object array in order, so the number of placeholders
				// must match the number of arguments.
				b.AppendLine("var f = filter == null ? (Predicate<BGMTEntity>) null : e => filter(new $(e));", new object[]
				{
					className
				});
				b.AppendLine("var c = sort == null ? (Comparison<BGMTEntity>) null : (e1, e2) => sort(new $(e1), new $(e2));", new object[]
				{
					className,
					className
				});
				b.AppendLine("repo[$].ForEachEntity(e => action(new $(e)), f, c);", new object[]
				{
					meta.Index,
					className
				});
			}, new BGCodeGenClass.MethodArg[]
			{
				new BGCodeGenClass.MethodArg("repo", "BGMTRepo"),
				new BGCodeGenClass.MethodArg("action", BGUtil.Format("Action<$>", new object[]
				{
					className
				})),
				new BGCodeGenClass.MethodArg("filter", BGUtil.Format("Predicate<$>", new object[]
				{
					className
				}))
				{
					DefaultValue = "null"
				},
				new BGCodeGenClass.MethodArg("sort", BGUtil.Format("Comparison<$>", new object[]
				{
					className
				}))
				{
					DefaultValue = "null"
				}
			})
			{
				isStatic = true
			});
			// Unlike ForEachEntity, the filter here has no default and is wrapped without a null
			// check.
			builder.Add(new BGCodeGenClass.Method("FindEntity", BGUtil.Format("$?", new object[]
			{
				className
			}), delegate(BGCodeGenBuilder.BuilderI b)
			{
				b.AppendLine("var f = (Predicate<BGMTEntity>) (e => filter(new $(e)));", new object[]
				{
					className
				});
				b.AppendLine("var result = repo[$].FindEntity(f);", new object[]
				{
					meta.Index
				});
				// The repo returns a nullable entity; a miss gives a null struct, and a hit is
				// unwrapped and wrapped in the meta's class.
				b.AppendLine("return result == null ? ($?) null : new $(result.Value);", new object[]
				{
					className,
					className
				});
			}, new BGCodeGenClass.MethodArg[]
			{
				new BGCodeGenClass.MethodArg("repo", "BGMTRepo"),
				new BGCodeGenClass.MethodArg("filter", BGUtil.Format("Predicate<$>", new object[]
				{
					className
				}))
			})
			{
				isStatic = true
			});
			// Lets the caller pass a list to reuse: a given list is cleared and refilled, and
			// otherwise a new list is made. Each entity from the repo's list is wrapped into a new
			// struct in the same order.
			builder.Add(new BGCodeGenClass.Method("FindEntities", BGUtil.Format("List<$>", new object[]
			{
				className
			}), delegate(BGCodeGenBuilder.BuilderI b)
			{
				b.AppendLine("var f = filter == null ? (Predicate<BGMTEntity>) null : e => filter(new $(e));", new object[]
				{
					className
				});
				b.AppendLine("var c = sort == null ? (Comparison<BGMTEntity>) null : (e1, e2) => sort(new $(e1), new $(e2));", new object[]
				{
					className,
					className
				});
				b.AppendLine("if (result == null) result = new List<$>();", new object[]
				{
					className
				});
				b.AppendLine("else result.Clear();");
				b.AppendLine("var list = repo[$].FindEntities(f, null, c);", new object[]
				{
					meta.Index
				});
				b.AppendLine("for (var i = 0; i < list.Count; i++) result.Add(new $(list[i]));", new object[]
				{
					className
				});
				b.AppendLine("return result;");
			}, new BGCodeGenClass.MethodArg[]
			{
				new BGCodeGenClass.MethodArg("repo", "BGMTRepo"),
				new BGCodeGenClass.MethodArg("filter", BGUtil.Format("Predicate<$>", new object[]
				{
					className
				})),
				new BGCodeGenClass.MethodArg("result", BGUtil.Format("List<$>", new object[]
				{
					className
				}))
				{
					DefaultValue = "null"
				},
				new BGCodeGenClass.MethodArg("sort", BGUtil.Format("Comparison<$>", new object[]
				{
					className
				}))
				{
					DefaultValue = "null"
				}
			})
			{
				isStatic = true
			});
			// Passes the count straight to the repo and returns its int result; the count defaults
			// to 1.
			builder.Add(new BGCodeGenClass.Method("NewEntities", "int", delegate(BGCodeGenBuilder.BuilderI b)
			{
				b.AppendLine("return repo[$].NewEntities(numberOfEntities);", new object[]
				{
					meta.Index
				});
			}, new BGCodeGenClass.MethodArg[]
			{
				new BGCodeGenClass.MethodArg("repo", "BGMTRepo"),
				new BGCodeGenClass.MethodArg("numberOfEntities", "int")
				{
					DefaultValue = "1"
				}
			})
			{
				isStatic = true
			});
			// Looks an entity up by its int position in the meta; the overload below uses a BGId.
			// Both return null when the repo lookup yields null.
			builder.Add(new BGCodeGenClass.Method("GetEntity", BGUtil.Format("$?", new object[]
			{
				className
			}), delegate(BGCodeGenBuilder.BuilderI b)
			{
				b.AppendLine("var result = repo[$][entityIndex];", new object[]
				{
					meta.Index
				});
				b.AppendLine("return result == null ? ($?) null : new $(result.Value);", new object[]
				{
					className,
					className
				});
			}, new BGCodeGenClass.MethodArg[]
			{
				new BGCodeGenClass.MethodArg("repo", "BGMTRepo"),
				new BGCodeGenClass.MethodArg("entityIndex", "int")
			})
			{
				isStatic = true
			});
			builder.Add(new BGCodeGenClass.Method("GetEntity", BGUtil.Format("$?", new object[]
			{
				className
			}), delegate(BGCodeGenBuilder.BuilderI b)
			{
				b.AppendLine("var result = repo[$][entityId];", new object[]
				{
					meta.Index
				});
				b.AppendLine("return result == null ? ($?) null : new $(result.Value);", new object[]
				{
					className,
					className
				});
			}, new BGCodeGenClass.MethodArg[]
			{
				new BGCodeGenClass.MethodArg("repo", "BGMTRepo"),
				new BGCodeGenClass.MethodArg("entityId", "BGId")
			})
			{
				isStatic = true
			});
			return builder;
		}
		private class FieldBuilderA
		{
			/// <summary>
			/// Default builder: types the property with the field's value type and reads or writes
			/// it by the field's index. For an int field at index 3, the getter is "return
			/// e.Get&lt;int&gt;(3);" and the setter is "e.Set&lt;int&gt;(3, value);".
			/// </summary>
			public virtual void Build(BGMTGenerator generator, BGMTField field, BGCodeGenClass builder)
			{
				string valueType = BGCodeGeneratorA.GetValueType(field.ValueType);
				builder.Add(new BGCodeGenClass.Property
				{
					IsPublic = true,
					ProperyName = generator.GetFieldName(field),
					Type = valueType,
					Getter = delegate(BGCodeGenBuilder.BuilderI b)
					{
						b.AppendLine("return e.Get<$>($);", new object[]
						{
							valueType,
							field.Index
						});
					},
					Setter = delegate(BGCodeGenBuilder.BuilderI b)
					{
						b.AppendLine("e.Set<$>($, value);", new object[]
						{
							valueType,
							field.Index
						});
					}
				});
			}
		}
		/// <summary>
		/// Single relation: the property's type is the related meta's nullable struct, so callers
		/// work with generated wrappers instead of raw entities.
		/// </summary>
		private class FBRelationSingle : BGMTGenerator.FieldBuilderA
		{
			public override void Build(BGMTGenerator generator, BGMTField field, BGCodeGenClass builder)
			{
				BGMTFieldRelationSingle single = (BGMTFieldRelationSingle)field;
				// Yields null when the related meta is not in the multi-threaded repo; the field
				// is then logged and left out, so the struct has no property for it.
				BGMTMeta meta = single.Meta.Repo[single.RelatedMetaId];
				if (meta == null)
				{
					Debug.Log(string.Concat(new object[]
					{
						"Field ",
						field.Meta.Name,
						".",
						field.Name,
						" is skipped, cause related meta is not included into multi-threading environment."
					}));
					return;
				}
				string relatedMetaClass = generator.GetMetaClass(meta);
				builder.Add(new BGCodeGenClass.Property
				{
					IsPublic = true,
					ProperyName = generator.GetFieldName(field),
					Type = BGUtil.Format("$?", new object[]
					{
						relatedMetaClass
					}),
					Getter = delegate(BGCodeGenBuilder.BuilderI b)
					{
						b.AppendLine("var result = e.Get<BGMTEntity?>($);", new object[]
						{
							field.Index
						});
						b.AppendLine("return result == null ? ($?) null : new $(result.Value);", new object[]
						{
							relatedMetaClass,
							relatedMetaClass
						});
					},
					Setter = delegate(BGCodeGenBuilder.BuilderI b)
					{
						// A null value stores a null entity; otherwise the wrapped entity is taken
						// out of the struct.
						b.AppendLine("e.Set($, value == null ? (BGMTEntity?) null : value.Value.Entity);", new object[]
						{
							field.Index
						});
					}
				});
			}
		}
		/// <summary>
		/// Multiple relation: converts between a list of structs and the stored entity list in both
		/// directions. An empty list and null are treated the same: the setter stores null, and the
		/// getter returns null for either, so callers never get an empty list.
		/// </summary>
		private class FBRelationMultiple : BGMTGenerator.FieldBuilderA
		{
			public override void Build(BGMTGenerator generator, BGMTField field, BGCodeGenClass builder)
			{
				BGMTFieldRelationMultiple multiple = (BGMTFieldRelationMultiple)field;
				BGMTMeta meta = multiple.Meta.Repo[multiple.RelatedMetaId];
				if (meta == null)
				{
					Debug.Log(string.Concat(new object[]
					{
						"Field ",
						field.Meta.Name,
						".",
						field.Name,
						" is skipped, cause related meta is not included into multi-threading environment."
					}));
					return;
				}
				string relatedMetaClass = generator.GetMetaClass(meta);
				builder.Add(new BGCodeGenClass.Property
				{
					IsPublic = true,
					ProperyName = generator.GetFieldName(field),
					Type = BGUtil.Format("List<$>", new object[]
					{
						relatedMetaClass
					}),
					Getter = delegate(BGCodeGenBuilder.BuilderI b)
					{
						b.AppendLine("var list = e.Get<List<BGMTEntity>>($);", new object[]
						{
							field.Index
						});
						b.AppendLine("if (list == null || list.Count == 0) return null;");
						b.AppendLine("var result = new List<$>(list.Count);", new object[]
						{
							relatedMetaClass
						});
						b.AppendLine("for (var i = 0; i < list.Count; i++) result.Add(new $(list[i]));", new object[]
						{
							relatedMetaClass
						});
						b.AppendLine("return result;");
					},
					Setter = delegate(BGCodeGenBuilder.BuilderI b)
					{
						b.AppendLine("if (value == null || value.Count == 0) e.Set<List<BGMTEntity>>($, null);", new object[]
						{
							field.Index
						});
						b.AppendLine("else");
						// The lines appended inside this block form the body of the else branch,
						// so all three statements run only for a non-empty value.
						using (b.Braces)
						{
							b.AppendLine("var result = new List<BGMTEntity>(value.Count);");
							b.AppendLine("for (var i = 0; i < value.Count; i++) result.Add(value[i].Entity);");
							b.AppendLine("e.Set($, result);", new object[]
							{
								field.Index
							});
						}
					}
				});
			}
		}
		/// <summary>
		/// Nested field: same conversion as a multiple relation, but only a getter is generated, so
		/// the generated property is read-only.
		/// </summary>
		private class FBNested : BGMTGenerator.FieldBuilderA
		{
			public override void Build(BGMTGenerator generator, BGMTField field, BGCodeGenClass builder)
			{
				BGMTFieldNested nested = (BGMTFieldNested)field;
				BGMTMeta meta = nested.Meta.Repo[nested.RelatedMetaId];
				if (meta == null)
				{
					Debug.Log(string.Concat(new object[]
					{
						"Field ",
						field.Meta.Name,
						".",
						field.Name,
						" is skipped, cause related meta is not included into multi-threading environment."
					}));
					return;
				}
				string relatedMetaClass = generator.GetMetaClass(meta);
				builder.Add(new BGCodeGenClass.Property
				{
					IsPublic = true,
					ProperyName = generator.GetFieldName(field),
					Type = BGUtil.Format("List<$>", new object[]
					{
						relatedMetaClass
					}),
					Getter = delegate(BGCodeGenBuilder.BuilderI b)
					{
						b.AppendLine("var list = e.Get<List<BGMTEntity>>($);", new object[]
						{
							field.Index
						});
						b.AppendLine("if (list == null || list.Count == 0) return null;");
						b.AppendLine("var result = new List<$>(list.Count);", new object[]
						{
							relatedMetaClass
						});
						b.AppendLine("for (var i = 0; i < list.Count; i++) result.Add(new $(list[i]));", new object[]
						{
							relatedMetaClass
						});
						b.AppendLine("return result;");
					}
				});
			}
		}
	}
}
