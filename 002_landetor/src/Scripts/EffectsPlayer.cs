/*
 * Spawns, delays, tracks and stops visual and sound effects described by lists of Effect entries.
 * PlayEffectsNamed hands each effect with a matching name to PlayEffect3, which spawns undelayed
 * components at once through PlayEffectComponent, queues delayed ones for Update, and fires sound
 * events. Looping effects stay in activeEffects, so a second request for the same name is skipped
 * until StopEffect ends it. This is a plain class, so queued components only spawn if its owner
 * calls Update each frame.
 */
using System.Collections.Generic;
using TeltaRex.Core.Logging;
using UnityEngine;

namespace landetor.Scripts
{
	public class EffectsPlayer
	{
		public GameObject effectsRoot;

		/// <summary>
		/// Looping effects now playing; searched by name to block duplicates and to find what
		/// StopEffect ends.
		/// </summary>
		private readonly List<ActiveEffect> activeEffects = new List<ActiveEffect>();

		/// <summary>
		/// Components with a positive delay, counted down by Update.
		/// </summary>
		private readonly List<QueuedEffectComponent> queuedEffects = new List<QueuedEffectComponent>();

		public EffectsPlayer()
		{
			effectsRoot = Globals.Get().effectManager.effectsRoot;
		}

		public void Update()
		{
			// The i-- balances RemoveAt, so the entry shifted into slot i is not skipped.
			for (int i = 0; i < queuedEffects.Count; i++)
			{
				QueuedEffectComponent value = queuedEffects[i];
				value.delay -= Time.deltaTime;
				if (value.delay <= 0f)
				{
					// The spawned object joins the list of the ActiveEffect that queued it, so
					// StopEffect also reaches it.
					value.activeEffect.components.Add(PlayEffectComponent(value.component, value.transform, value.parameters, value.overrideColor, value.overrideColorColor));
					queuedEffects.RemoveAt(i);
					i--;
				}
			}
		}

		/// <summary>
		/// Returns null without effectsRoot; otherwise the record object is destroyed after 5
		/// seconds.
		/// </summary>
		public EffectTriggeredData GenerateDebugData(string effectName, GameObject source)
		{
			EffectTriggeredData result = null;
			if ((bool)effectsRoot)
			{
				GameObject gameObject = new GameObject("Event " + effectName + " - " + source.name);
				gameObject.transform.SetParent(effectsRoot.transform);
				result = gameObject.AddComponent<EffectTriggeredData>();
				result.name = effectName;
				result.source = source;
				Object.Destroy(gameObject, 5f);
			}
			return result;
		}

		/// <summary>
		/// Resolves each component's locator once: an existing locator is kept, a locatorId is
		/// matched by name under the transform's parent (or the transform itself if it has no
		/// parent) with the first match winning, and with no id a followLocator component uses the
		/// transform.
		/// </summary>
		public static void FindLocators(List<Effect> effects, Transform transform)
		{
			for (int i = 0; i < effects.Count; i++)
			{
				Effect effect = effects[i];
				for (int j = 0; j < effect.components.Count; j++)
				{
					EffectComponent effectComponent = effects[i].components[j];
					if (effectComponent.locator != null)
					{
						continue;
					}
					if (!string.IsNullOrEmpty(effectComponent.locatorId))
					{
						Transform searchRoot = ((!transform.parent) ? transform : transform.parent);
						Transform[] candidates = searchRoot.GetComponentsInChildren<Transform>();
						for (int k = 0; k < candidates.Length; k++)
						{
							if (candidates[k].name == effectComponent.locatorId)
							{
								effectComponent.locator = candidates[k];
								break;
							}
						}
					}
					else if (effectComponent.followLocator)
					{
						effectComponent.locator = transform;
					}
				}
			}
		}

		public static void PlayEffectInChildren(GameObject gameObject, string name)
		{
			if ((bool)gameObject)
			{
				Effects[] effectsComponents = gameObject.GetComponentsInChildren<Effects>();
				foreach (Effects effects in effectsComponents)
				{
					effects.PlayEffect(name);
				}
			}
		}

		private void DeleteEffect(ActiveEffect effect, float time)
		{
			foreach (GameObject component in effect.components)
			{
				Object.Destroy(component, time);
			}
		}

		/// <summary>
		/// Plays every effect whose name matches and returns the ActiveEffect of the last one
		/// played, or null if none played. debugData lists each match, even one skipped because
		/// that looping effect is already active. didPlayWithOverride becomes true if any played
		/// effect has overrides.
		/// </summary>
		public ActiveEffect PlayEffectsNamed(string name, Effects.PlayEffectParameters parameters, List<Effect> effects, bool overrideColor, Color overrideColorColor, EffectTriggeredData debugData, GameObject gameObject, out bool didPlayWithOverride)
		{
			didPlayWithOverride = false;
			ActiveEffect result = null;
			for (int i = 0; i < effects.Count; i++)
			{
				Effect effect = effects[i];
				if (effect.name != name)
				{
					continue;
				}
				if ((bool)debugData)
				{
					debugData.correspondingEffects.Add(effect);
				}
				if (effect.looping && EffectIsPlaying(effect.name))
				{
					continue;
				}
				if (effect.overrides)
				{
					didPlayWithOverride = true;
				}
				result = PlayEffect3(effect, parameters, overrideColor, overrideColorColor, debugData, gameObject);
			}
			return result;
		}

		/// <summary>
		/// Components with delay above zero are queued and reach result.components later; the rest
		/// spawn now. Sound events receive result.components only when stopOnEffectStop is set.
		/// </summary>
		public ActiveEffect PlayEffect3(Effect effect, Effects.PlayEffectParameters parameters, bool overrideColor, Color overrideColorColor, EffectTriggeredData debugData, GameObject gameObject)
		{
			ActiveEffect result = new ActiveEffect(effect.name);
			for (int i = 0; i < effect.components.Count; i++)
			{
				if (effect.components[i].delay > 0f)
				{
					queuedEffects.Add(new QueuedEffectComponent
					{
						component = effect.components[i],
						delay = effect.components[i].delay,
						overrideColor = overrideColor,
						overrideColorColor = overrideColorColor,
						parameters = parameters,
						transform = gameObject.transform,
						activeEffect = result
					});
				}
				else
				{
					result.components.Add(PlayEffectComponent(effect.components[i], gameObject.transform, parameters, overrideColor, overrideColorColor));
				}
			}
			for (int j = 0; j < effect.soundComponents.Count; j++)
			{
				EffectSoundComponent effectSoundComponent = effect.soundComponents[j];
				SoundEvent soundEvent = effectSoundComponent.soundEvent;
				if (soundEvent == null)
				{
					SPLogger.LogWarning("Missing sound event on effect " + effect.name + " on gameobject " + gameObject.name);
					continue;
				}
				PlaySoundEvent(soundEvent, result.components, gameObject.transform, effectSoundComponent.stopOnEffectStop, effectSoundComponent.followParent);
			}
			// Only looping effects are tracked, so one-shot effects cannot be stopped here.
			if (effect.looping)
			{
				activeEffects.Add(result);
			}
			if ((bool)debugData)
			{
				// This is the same list, so queued components added later also appear in
				// debugData.
				debugData.resultingEffects = result.components;
			}
			return result;
		}

		private bool EffectIsPlaying(string name)
		{
			for (int i = 0; i < activeEffects.Count; i++)
			{
				if (activeEffects[i].name == name)
				{
					return true;
				}
			}
			return false;
		}

		public void StopEffect(string name)
		{
			StopEffect(name, 2f);
		}

		/// <summary>
		/// Stops only the first active effect with this name: emission is switched off and audio
		/// stopped on each spawned object, the objects are destroyed after delay, and the entry is
		/// removed so the name can play again.
		/// </summary>
		public void StopEffect(string name, float delay)
		{
			for (int i = 0; i < activeEffects.Count; i++)
			{
				ActiveEffect activeEffect = activeEffects[i];
				if (!(activeEffect.name == name))
				{
					continue;
				}
				for (int j = 0; j < activeEffect.components.Count; j++)
				{
					GameObject gameObject = activeEffect.components[j];
					if ((bool)gameObject)
					{
						ParticleSystem[] particleSystems = gameObject.GetComponentsInChildren<ParticleSystem>();
						for (int k = 0; particleSystems != null && k < particleSystems.Length; k++)
						{
							ParticleSystem.EmissionModule emission = particleSystems[k].emission;
							emission.enabled = false;
						}
						AudioSource[] audioSources = gameObject.GetComponentsInChildren<AudioSource>();
						for (int l = 0; audioSources != null && l < audioSources.Length; l++)
						{
							audioSources[l].Stop();
						}
					}
				}
				DeleteEffect(activeEffect, delay);
				activeEffects.Remove(activeEffect);
				break;
			}
		}

		/// <summary>
		/// Returns null when the prefab is missing or effects are disabled globally.
		/// </summary>
		private static GameObject PlayEffectComponent(EffectComponent component, Transform transform, Effects.PlayEffectParameters parameters, bool overrideColor, Color overrideColorColor)
		{
			Transform anchor = transform;
			if ((bool)component.locator)
			{
				anchor = component.locator;
			}
			if (component.effect == null)
			{
				SPLogger.LogError("an effect component has a null effect, FIX! : " + transform.gameObject.name);
				return null;
			}
			if (ApplicationModel.disableEffects)
			{
				return null;
			}
			GameObject gameObject = Object.Instantiate(component.effect);
			if (component.scale <= 0f)
			{
				SPLogger.LogWarning("an effect is played with scale <= 0 : " + gameObject.name);
			}
			else if (!Mathf.Approximately(component.scale, 1f))
			{
				// A scale other than 1 wraps the prefab in a uniformly scaled container, e.g. 0.5
				// gives (0.5, 0.5, 0.5), leaving the prefab's own scale untouched;
				// KillWhenNoChildren removes the container once the effect is gone, and the
				// container is what gets positioned from here on.
				GameObject scaleContainer = new GameObject("ScaleContainer");
				scaleContainer.AddComponent<KillWhenNoChildren>();
				gameObject.transform.SetParent(scaleContainer.transform, false);
				gameObject = scaleContainer;
				scaleContainer.transform.localScale = new Vector3(component.scale, component.scale, component.scale);
			}
			Vector3 localPosition = gameObject.transform.localPosition;
			Quaternion localRotation = gameObject.transform.localRotation;
			if (component.followLocator && (bool)component.locator)
			{
				// When following, the saved offsets become relative to the locator and the effect
				// moves with it.
				gameObject.transform.SetParent(component.locator, false);
				gameObject.transform.localPosition = localPosition;
				gameObject.transform.localRotation = localRotation;
			}
			else
			{
				// When not following, the effect is placed once at the anchor's pose, with the
				// prefab's offset added in world space and its rotation applied after the
				// anchor's.
				gameObject.transform.position = anchor.position;
				gameObject.transform.localPosition += localPosition;
				gameObject.transform.rotation = anchor.rotation;
				gameObject.transform.localRotation *= localRotation;
			}
			if (parameters.useWorldPos)
			{
				if (parameters.locatorOverridesY && (bool)component.locator)
				{
					parameters.worldPos.y = anchor.position.y;
				}
				gameObject.transform.position = parameters.worldPos;
			}
			if (parameters.useRotation)
			{
				gameObject.transform.rotation = Quaternion.Euler(parameters.rotation.x, parameters.rotation.y, parameters.rotation.z);
			}
			// Per-axis multiply, e.g. a 0.5 container times (2, 2, 2) ends at 1.
			Vector3 localScale = new Vector3(gameObject.transform.localScale.x * parameters.scale.x, gameObject.transform.localScale.y * parameters.scale.y, gameObject.transform.localScale.z * parameters.scale.z);
			gameObject.transform.localScale = localScale;
			// The override color reaches only components that inherit color; otherwise the
			// component's own color is used unless it is clear.
			if (component.inheritColor && overrideColor)
			{
				landetor.Common.RenderUtil.ColorEffect(gameObject, overrideColorColor);
				if (overrideColorColor == Color.clear)
				{
					SPLogger.LogWarning("an effect is played with COLOR overridden to CLEAR!: " + gameObject.name);
				}
			}
			else if (component.color != Color.clear)
			{
				if (component.color.a <= 1E-05f)
				{
					SPLogger.LogWarning("an effect is played with COLOR FULLT TRANSPARENT: " + gameObject.name);
				}
				landetor.Common.RenderUtil.ColorEffect(gameObject, component.color);
			}
			if (component.inheritSortingLayer)
			{
				UIUtils.InheritSortingLayer(gameObject, false);
			}
			return gameObject;
		}

		public static void PlaySoundEvent(SoundEvent soundEvent, List<GameObject> createdSounds = null, Transform transform = null, bool stop = false, bool followParent = false)
		{
			// createdSounds is passed on only when stop is true.
			Globals.Get().soundManager.PlaySoundEvent(soundEvent, (!stop) ? null : createdSounds, transform, followParent);
		}

		/// <summary>
		/// A played effect's name plus every GameObject spawned for it, including delayed
		/// components once they appear.
		/// </summary>
		public class ActiveEffect
		{
			public readonly string name;

			public readonly List<GameObject> components = new List<GameObject>();

			public ActiveEffect(string name)
			{
				this.name = name;
			}
		}

		private class QueuedEffectComponent
		{
			public EffectComponent component;

			public Transform transform;

			public Effects.PlayEffectParameters parameters;

			public bool overrideColor;

			public Color overrideColorColor;

			public float delay;

			public ActiveEffect activeEffect;
		}
	}
}
