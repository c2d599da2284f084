// Stand-in for the host application: a colour template of the renderer - colour breaks evenly
// spread from 0 to 1, from which a colour table of any number of classes is interpolated.
using System;
using System.Drawing;

namespace Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices.Templates
{
	public class ColorTemplate
	{
		private readonly Color[] m_breaks;

		public ColorTemplate(params Color[] breaks)
		{
			m_breaks = breaks;
		}

		/// <summary>
		/// The template's own number of classes: one per colour break.
		/// </summary>
		public int NumberOfClass
		{
			get { return m_breaks.Length; }
		}

		/// <summary>
		/// Fills positions (evenly spread from 0 to 1) and colors with numberOfClass classes, each
		/// colour interpolated linearly between the template's breaks at its position. Arrays of
		/// another length are replaced.
		/// </summary>
		public void InterpolateColors(ref float[] positions, ref Color[] colors, int numberOfClass)
		{
			if (positions == null || positions.Length != numberOfClass)
			{
				positions = new float[numberOfClass];
			}
			if (colors == null || colors.Length != numberOfClass)
			{
				colors = new Color[numberOfClass];
			}

			for (int i = 0; i < numberOfClass; i++)
			{
				float position = numberOfClass == 1 ? 0f : (float)i / (numberOfClass - 1);
				positions[i] = position;
				colors[i] = ColorAt(position);
			}
		}

		private Color ColorAt(float position)
		{
			if (m_breaks.Length == 1)
			{
				return m_breaks[0];
			}

			float scaled = position * (m_breaks.Length - 1);
			int lower = Math.Min((int)Math.Floor(scaled), m_breaks.Length - 2);
			float t = scaled - lower;
			Color a = m_breaks[lower];
			Color b = m_breaks[lower + 1];
			return Color.FromArgb(
				Blend(a.A, b.A, t), Blend(a.R, b.R, t), Blend(a.G, b.G, t), Blend(a.B, b.B, t));
		}

		private static int Blend(int a, int b, float t)
		{
			return (int)Math.Round(a + (b - a) * t);
		}
	}
}
