/*
 * Spells a localized message out of flies in a swarm while the player chants nearby. Awake splits
 * the message into words and looks each character up in a glyph table that points into a font
 * texture. It sets the Swarm's drone count to the largest number of lit texels in any word. Update
 * starts the word sequence when a chant begins inside the player's possession range, stops it when
 * the chant ends, and switches the sound loops each time. Each word is held for wordDuration, the
 * drones are launched for changeDuration, and then FormWord lands them on the next word's lit
 * texels, sending spare drones to idle landing spots.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unity adds a Swarm whenever this component is added, so the GetComponent call in Awake has one
/// to find.
/// </summary>
[RequireComponent(typeof(Swarm))]
public class ChantFlies : ScriptedObject
{
	/// <summary>
	/// Height in texels used only to centre a word vertically in FormWord. The fontHeight setter
	/// keeps it at least 1, but a value typed into the Inspector goes straight to this field and is
	/// not clamped.
	/// </summary>
	[SerializeField]
	private int m_fontHeight = 0x10;

	/// <summary>
	/// Key passed to LanguageManager.GetText in Awake; the text it returns is the message split
	/// into words.
	/// </summary>
	[SerializeField]
	private string m_messageId = string.Empty;

	/// <summary>
	/// Seconds a formed word is held before the drones launch. A full cycle per word is this plus
	/// changeDuration, so 3 + 1 = 4 s with the defaults.
	/// </summary>
	[SerializeField]
	private float m_wordDuration = 3f;

	/// <summary>
	/// Length of the tail of each word cycle during which Update calls LaunchAll on every frame,
	/// before the next word forms.
	/// </summary>
	[SerializeField]
	private float m_changeDuration = 1f;

	/// <summary>
	/// World distance between neighbouring texel positions. Each lit texel becomes one drone, so at
	/// 0.1 the drones of a letter sit 0.1 units apart, both across and down.
	/// </summary>
	[SerializeField]
	private float m_gapSize = 0.1f;

	/// <summary>
	/// Sampled with GetPixel, which in Unity needs the texture to be readable. Any texel whose red
	/// channel is above zero counts as lit.
	/// </summary>
	[SerializeField]
	public Texture2D m_fontTexture;
	private bool m_bFadeNonIdleFliesIn;
	private bool m_bFadeNonIdleFliesOut;
	public int m_nNumIdleFlies = 20;
	private Camera m_camera;
	private Swarm m_swarm;
	/// <summary>
	/// Restarted with m_fFadeTime each time a word sequence starts or stops.
	/// </summary>
	private Timer m_cNonIdleFliesFadeTimer = TimerManager.GetTimer(false);
	public float m_fFadeTime = 0.2f;
	/// <summary>
	/// Filled only in Awake from the split message. Empty entries are dropped, so two spaces in a
	/// row still give just two words.
	/// </summary>
	private string[] m_words;
	/// <summary>
	/// Position in m_words of the word on show. Update moves it forward once per word cycle.
	/// </summary>
	private int m_currentWordIndex;
	/// <summary>
	/// Counts down from wordDuration + changeDuration. Once it is below changeDuration the drones
	/// launch; once it is below zero the next word forms.
	/// </summary>
	private float m_wordTimer;
	private bool m_formingWords;
	/// <summary>
	/// Largest lit-texel count over all words, found in Awake and used as the drone count, so even
	/// the biggest word has one drone per lit texel.
	/// </summary>
	private int m_maxWordSize;
	/// <summary>
	/// Built from fontDesciptions in Awake. FormWord and CountWord both look glyphs up here by the
	/// UTF-16 value of each char.
	/// </summary>
	private Dictionary<int, fontDesc> m_dictFontDesc;
	/// <summary>
	/// Holds whether a chant was seen on the previous frame, so Update acts only when a chant
	/// starts or ends, not on every frame of it.
	/// </summary>
	private bool m_chanting;
	/// <summary>
	/// Each entry gives, in order: a character code, the glyph's x and y in the font texture with y
	/// counted from the top, its width and height, then x offset, y offset, advance and page. This
	/// class reads only the first five.
	/// </summary>
	private readonly fontDesc[] fontDesciptions = new fontDesc[] { 
		new fontDesc(102, 5, 2, 5, 11, 1, 3, 8, 0), new fontDesc(105, 21, 2, 5, 11, 2, 3, 8, 0), new fontDesc(114, 37, 4, 6, 8, 1, 6, 8, 0), new fontDesc(101, 53, 4, 6, 8, 1, 6, 8, 0), new fontDesc(108, 69, 3, 5, 10, 2, 4, 8, 0), new fontDesc(121, 85, 3, 6, 10, 1, 6, 8, 0), new fontDesc(95, 100, 7, 7, 1, 1, 14, 8, 0), new fontDesc(115, 117, 4, 6, 8, 1, 6, 8, 0), new fontDesc(116, 133, 3, 5, 10, 1, 4, 8, 0), new fontDesc(111, 149, 4, 6, 8, 1, 6, 8, 0), new fontDesc(99, 165, 4, 6, 8, 1, 6, 8, 0), new fontDesc(107, 181, 3, 6, 10, 1, 4, 8, 0), 
		new fontDesc(97, 197, 4, 6, 8, 1, 6, 8, 0), new fontDesc(100, 213, 2, 6, 11, 1, 3, 8, 0), new fontDesc(49, 229, 3, 5, 10, 2, 4, 8, 0), new fontDesc(61, 5, 21, 6, 5, 1, 7, 8, 0), new fontDesc(12371, 19, 18, 10, 12, 2, 2, 16, 0), new fontDesc(12398, 34, 18, 11, 11, 2, 3, 16, 0), new fontDesc(20809, 48, 16, 15, 16, 0, 0, 16, 0), new fontDesc(12364, 65, 17, 13, 13, 1, 1, 16, 0), new fontDesc(23566, 80, 16, 15, 16, 0, 0, 16, 0), new fontDesc(12356, 98, 19, 12, 9, 1, 4, 16, 0), new fontDesc(12390, 114, 18, 12, 12, 1, 2, 16, 0), new fontDesc(12367, 133, 17, 6, 14, 4, 1, 16, 0), 
		new fontDesc(12428, 145, 17, 13, 13, 1, 2, 16, 0), new fontDesc(12427, 163, 17, 10, 13, 2, 2, 16, 0), new fontDesc(12391, 177, 18, 13, 12, 1, 2, 16, 0), new fontDesc(12375, 195, 18, 10, 12, 3, 2, 16, 0), new fontDesc(12423, 212, 18, 8, 11, 3, 4, 16, 0), new fontDesc(12358, 228, 17, 8, 14, 3, 1, 16, 0), new fontDesc(13, 240, 16, 16, 16, 0, 0, 16, 0), new fontDesc(65, 5, 35, 6, 10, 1, 4, 8, 0), new fontDesc(33976, 16, 32, 15, 16, 0, 0, 16, 0), new fontDesc(27671, 32, 32, 15, 16, 0, 0, 16, 0), new fontDesc(12395, 50, 33, 11, 13, 2, 2, 16, 0), new fontDesc(24525, 64, 33, 15, 14, 0, 1, 16, 0), 
		new fontDesc(12403, 82, 33, 12, 13, 2, 1, 16, 0), new fontDesc(20837, 96, 32, 15, 16, 0, 0, 16, 0), new fontDesc(12387, 115, 36, 10, 8, 2, 7, 16, 0), new fontDesc(20986, 129, 32, 13, 16, 1, 0, 16, 0), new fontDesc(50, 149, 35, 6, 10, 1, 4, 8, 0), new fontDesc(22810, 162, 32, 12, 16, 1, 0, 16, 0), new fontDesc(39746, 176, 32, 15, 16, 0, 0, 16, 0), new fontDesc(12434, 194, 33, 11, 14, 2, 1, 16, 0), new fontDesc(25937, 208, 32, 15, 16, 0, 0, 16, 0), new fontDesc(28168, 224, 32, 15, 16, 0, 0, 16, 0), new fontDesc(12377, 242, 33, 12, 14, 1, 1, 16, 0), new fontDesc(51, 5, 51, 6, 10, 1, 4, 8, 0), 
		new fontDesc(27531, 16, 48, 15, 16, 0, 0, 16, 0), new fontDesc(39608, 32, 48, 15, 16, 0, 0, 16, 0), new fontDesc(33853, 48, 48, 15, 16, 0, 0, 16, 0), new fontDesc(19979, 64, 48, 15, 15, 0, 1, 16, 0), new fontDesc(22320, 80, 48, 15, 15, 0, 0, 16, 0), new fontDesc(28857, 97, 48, 14, 16, 0, 0, 16, 0), new fontDesc(24341, 114, 48, 12, 16, 1, 0, 16, 0), new fontDesc(12365, 131, 49, 9, 14, 3, 1, 16, 0), new fontDesc(19978, 144, 48, 15, 15, 0, 0, 16, 0), new fontDesc(12370, 161, 49, 13, 14, 1, 1, 16, 0), new fontDesc(12392, 179, 50, 9, 12, 3, 2, 16, 0), new fontDesc(12414, 195, 49, 9, 13, 3, 1, 16, 0), 
		new fontDesc(12496, 209, 50, 13, 11, 1, 2, 16, 0), new fontDesc(12483, 228, 52, 8, 8, 3, 7, 16, 0), new fontDesc(12464, 242, 49, 12, 14, 2, 1, 16, 0), new fontDesc(36605, 0, 64, 15, 16, 0, 0, 16, 0), new fontDesc(31361, 16, 64, 15, 16, 0, 0, 16, 0), new fontDesc(23721, 33, 64, 14, 16, 0, 0, 16, 0), new fontDesc(12293, 51, 66, 10, 12, 0, 0, 16, 0), new fontDesc(25163, 64, 64, 15, 16, 0, 0, 16, 0), new fontDesc(52, 85, 67, 6, 10, 1, 4, 8, 0), new fontDesc(38291, 98, 64, 12, 15, 1, 1, 16, 0), new fontDesc(12418, 115, 65, 10, 14, 2, 1, 16, 0), new fontDesc(12394, 130, 65, 11, 14, 2, 1, 16, 0), 
		new fontDesc(24112, 145, 64, 14, 16, 1, 0, 16, 0), new fontDesc(36996, 160, 65, 15, 14, 0, 1, 16, 0), new fontDesc(12384, 178, 65, 12, 13, 2, 1, 16, 0), new fontDesc(53, 197, 67, 6, 10, 1, 4, 8, 0), new fontDesc(83, 213, 67, 6, 10, 1, 4, 8, 0), new fontDesc(76, 229, 67, 6, 10, 1, 4, 8, 0), new fontDesc(79, 245, 67, 6, 10, 1, 4, 8, 0), new fontDesc(71, 5, 83, 6, 10, 1, 4, 8, 0), new fontDesc(21218, 16, 80, 15, 16, 0, 0, 16, 0), new fontDesc(12389, 33, 82, 13, 12, 1, 1, 16, 0), new fontDesc(54, 53, 83, 6, 10, 1, 4, 8, 0), new fontDesc(36275, 64, 80, 15, 15, 0, 1, 16, 0), 
		new fontDesc(27880, 80, 80, 15, 15, 0, 0, 16, 0), new fontDesc(24847, 96, 80, 15, 16, 0, 0, 16, 0), new fontDesc(12373, 115, 81, 10, 13, 2, 1, 16, 0), new fontDesc(109, 132, 84, 7, 8, 1, 6, 8, 0), new fontDesc(110, 149, 84, 6, 8, 1, 6, 8, 0), new fontDesc(12473, 163, 83, 10, 10, 2, 3, 16, 0), new fontDesc(12488, 180, 81, 7, 13, 4, 2, 16, 0), new fontDesc(12540, 194, 87, 12, 2, 1, 7, 16, 0), new fontDesc(12531, 211, 83, 10, 10, 3, 4, 16, 0), new fontDesc(35302, 224, 80, 15, 16, 0, 0, 16, 0), new fontDesc(12505, 241, 83, 13, 9, 1, 2, 16, 0), new fontDesc(12523, 2, 98, 11, 11, 2, 3, 16, 0), 
		new fontDesc(27468, 16, 96, 15, 16, 0, 0, 16, 0), new fontDesc(35211, 32, 96, 15, 15, 0, 1, 16, 0), new fontDesc(12388, 50, 99, 12, 9, 1, 4, 16, 0), new fontDesc(12369, 66, 97, 12, 14, 2, 1, 16, 0), new fontDesc(12363, 82, 98, 12, 12, 1, 2, 16, 0), new fontDesc(12425, 100, 97, 8, 14, 4, 1, 16, 0), new fontDesc(36817, 112, 96, 15, 15, 0, 0, 16, 0), new fontDesc(12481, 130, 97, 11, 13, 2, 2, 16, 0), new fontDesc(12515, 147, 99, 9, 9, 3, 6, 16, 0), new fontDesc(30450, 160, 96, 15, 16, 0, 0, 16, 0), new fontDesc(20449, 176, 96, 15, 16, 0, 0, 16, 0), new fontDesc(40165, 193, 96, 13, 16, 1, 0, 16, 0), 
		new fontDesc(12383, 210, 98, 11, 12, 2, 2, 16, 0), new fontDesc(12385, 226, 97, 11, 14, 1, 1, 16, 0), new fontDesc(30290, 240, 96, 15, 16, 0, 0, 16, 0), new fontDesc(12420, 2, 113, 12, 14, 1, 1, 16, 0), new fontDesc(112, 21, 115, 6, 10, 1, 6, 8, 0), new fontDesc(21462, 32, 112, 15, 15, 0, 1, 16, 0), new fontDesc(12426, 52, 113, 8, 14, 3, 1, 16, 0), new fontDesc(36914, 64, 112, 15, 15, 0, 0, 16, 0), new fontDesc(12416, 82, 113, 12, 13, 2, 1, 16, 0), new fontDesc(73, 101, 115, 5, 10, 2, 4, 8, 0), new fontDesc(32972, 113, 112, 14, 16, 0, 0, 16, 0), new fontDesc(24460, 128, 112, 15, 16, 0, 0, 16, 0), 
		new fontDesc(23492, 144, 112, 15, 16, 0, 0, 16, 0), new fontDesc(69, 165, 115, 6, 10, 1, 4, 8, 0), new fontDesc(85, 181, 115, 6, 10, 1, 4, 8, 0), new fontDesc(77, 197, 115, 6, 10, 1, 4, 8, 0), new fontDesc(12456, 210, 115, 11, 9, 2, 4, 16, 0), new fontDesc(12524, 227, 114, 9, 12, 3, 2, 16, 0), new fontDesc(12479, 243, 113, 10, 13, 2, 2, 16, 0), new fontDesc(25506, 0, 128, 15, 16, 0, 0, 16, 0), new fontDesc(12354, 18, 129, 11, 13, 2, 1, 16, 0), new fontDesc(12467, 35, 131, 10, 9, 2, 4, 16, 0), new fontDesc(12454, 51, 129, 10, 13, 2, 2, 16, 0), new fontDesc(12514, 66, 131, 11, 10, 2, 3, 16, 0), 
		new fontDesc(12522, 84, 129, 7, 13, 4, 2, 16, 0), new fontDesc(29992, 97, 128, 13, 15, 0, 1, 16, 0), new fontDesc(24515, 112, 129, 15, 14, 0, 1, 16, 0), new fontDesc(80, 133, 131, 6, 10, 1, 4, 8, 0), new fontDesc(82, 149, 131, 6, 10, 1, 4, 8, 0), new fontDesc(84, 164, 131, 7, 10, 1, 4, 8, 0), new fontDesc(78, 181, 131, 6, 10, 1, 4, 8, 0), new fontDesc(29190, 192, 128, 15, 16, 0, 0, 16, 0), new fontDesc(30330, 208, 128, 15, 16, 0, 0, 16, 0), new fontDesc(12379, 226, 130, 12, 12, 1, 2, 16, 0), new fontDesc(28779, 240, 128, 15, 16, 0, 0, 16, 0), new fontDesc(25171, 0, 144, 15, 16, 0, 0, 16, 0), 
		new fontDesc(30707, 16, 144, 15, 15, 0, 1, 16, 0), new fontDesc(37507, 32, 144, 15, 16, 0, 0, 16, 0), new fontDesc(24536, 48, 144, 15, 15, 0, 0, 16, 0), new fontDesc(12381, 66, 145, 11, 13, 2, 2, 16, 0), new fontDesc(27497, 80, 144, 15, 16, 0, 0, 16, 0), new fontDesc(98, 101, 146, 6, 11, 1, 3, 8, 0), new fontDesc(27714, 113, 144, 14, 16, 1, 0, 16, 0), new fontDesc(12417, 130, 146, 12, 12, 1, 2, 16, 0), new fontDesc(26053, 144, 144, 15, 16, 0, 0, 16, 0), new fontDesc(36208, 160, 144, 15, 16, 0, 0, 16, 0), new fontDesc(12289, 182, 150, 4, 4, 3, 7, 16, 0), new fontDesc(12399, 194, 145, 11, 13, 2, 1, 16, 0), 
		new fontDesc(34562, 208, 144, 15, 16, 0, 0, 16, 0), new fontDesc(34588, 224, 144, 15, 16, 0, 0, 16, 0), new fontDesc(22909, 240, 144, 15, 16, 0, 0, 16, 0), new fontDesc(29289, 1, 160, 14, 16, 0, 0, 16, 0), new fontDesc(12495, 18, 164, 12, 8, 1, 5, 16, 0), new fontDesc(23244, 32, 160, 15, 16, 0, 0, 16, 0), new fontDesc(24453, 48, 160, 15, 16, 0, 0, 16, 0), new fontDesc(12424, 67, 161, 10, 13, 2, 1, 16, 0), new fontDesc(36960, 80, 160, 15, 16, 0, 0, 16, 0), new fontDesc(26041, 96, 160, 15, 16, 0, 0, 16, 0), new fontDesc(12459, 115, 161, 10, 13, 2, 2, 16, 0), new fontDesc(66, 133, 163, 6, 10, 1, 4, 8, 0), 
		new fontDesc(12525, 147, 163, 10, 9, 2, 4, 16, 0), new fontDesc(12463, 163, 161, 9, 13, 3, 2, 16, 0), new fontDesc(90, 181, 163, 6, 10, 1, 4, 8, 0), new fontDesc(195, 197, 161, 6, 14, 1, 0, 8, 0), new fontDesc(67, 213, 163, 6, 10, 1, 4, 8, 0), new fontDesc(68, 229, 163, 6, 10, 1, 4, 8, 0), new fontDesc(45, 246, 167, 4, 1, 2, 9, 8, 0), new fontDesc(86, 4, 179, 7, 10, 1, 4, 8, 0), new fontDesc(202, 21, 177, 6, 14, 1, 0, 8, 0), new fontDesc(72, 37, 179, 6, 10, 1, 4, 8, 0), new fontDesc(81, 52, 178, 7, 11, 1, 4, 8, 0), new fontDesc(70, 69, 179, 6, 10, 1, 4, 8, 0), 
		new fontDesc(199, 85, 178, 6, 12, 1, 4, 8, 0), new fontDesc(193, 101, 177, 6, 14, 1, 0, 8, 0), new fontDesc(88, 117, 179, 6, 10, 1, 4, 8, 0), new fontDesc(44, 135, 182, 2, 4, 3, 12, 8, 0), new fontDesc(87, 149, 179, 6, 10, 1, 4, 8, 0), new fontDesc(89, 164, 179, 7, 10, 1, 4, 8, 0), new fontDesc(75, 181, 179, 6, 10, 1, 4, 8, 0), new fontDesc(200, 197, 177, 6, 14, 1, 0, 8, 0), new fontDesc(194, 213, 177, 6, 14, 1, 0, 8, 0), new fontDesc(201, 229, 177, 6, 14, 1, 0, 8, 0), new fontDesc(217, 245, 177, 6, 14, 1, 0, 8, 0), new fontDesc(219, 5, 193, 6, 14, 1, 0, 8, 0), 
		new fontDesc(39, 23, 198, 1, 4, 4, 2, 8, 0), new fontDesc(192, 37, 193, 6, 14, 1, 0, 8, 0), new fontDesc(33, 55, 195, 1, 10, 4, 4, 8, 0), new fontDesc(46, 71, 199, 2, 2, 3, 12, 8, 0), new fontDesc(220, 85, 193, 6, 14, 1, 0, 8, 0), new fontDesc(214, 101, 193, 6, 14, 1, 0, 8, 0), new fontDesc(8217, 119, 198, 2, 4, 3, 2, 8, 0), new fontDesc(346, 133, 193, 6, 14, 1, 0, 8, 0), new fontDesc(321, 148, 195, 7, 10, 0, 4, 8, 0), new fontDesc(379, 165, 193, 6, 14, 1, 0, 8, 0), new fontDesc(260, 180, 194, 7, 12, 1, 4, 8, 0), new fontDesc(280, 197, 194, 6, 12, 1, 4, 8, 0), 
		new fontDesc(74, 212, 195, 7, 10, 1, 4, 8, 0), new fontDesc(211, 229, 193, 6, 14, 1, 0, 8, 0), new fontDesc(262, 245, 193, 6, 14, 1, 0, 8, 0), new fontDesc(377, 5, 209, 6, 14, 1, 0, 8, 0), new fontDesc(323, 21, 209, 6, 14, 1, 0, 8, 0), new fontDesc(1069, 37, 211, 6, 10, 1, 4, 8, 0), new fontDesc(1058, 52, 211, 7, 10, 1, 4, 8, 0), new fontDesc(1054, 69, 211, 6, 10, 1, 4, 8, 0), new fontDesc(1057, 85, 211, 6, 10, 1, 4, 8, 0), new fontDesc(1042, 101, 211, 6, 10, 1, 4, 8, 0), new fontDesc(1045, 117, 211, 6, 10, 1, 4, 8, 0), new fontDesc(1055, 133, 211, 6, 10, 1, 4, 8, 0), 
		new fontDesc(1044, 148, 210, 8, 12, 0, 4, 8, 0), new fontDesc(1041, 165, 211, 6, 10, 1, 4, 8, 0), new fontDesc(1071, 181, 211, 6, 10, 1, 4, 8, 0), new fontDesc(1050, 197, 211, 6, 10, 1, 4, 8, 0), new fontDesc(1056, 213, 211, 6, 10, 1, 4, 8, 0), new fontDesc(1040, 229, 211, 6, 10, 1, 4, 8, 0), new fontDesc(1048, 245, 211, 6, 10, 1, 4, 8, 0), new fontDesc(1068, 5, 227, 6, 10, 1, 4, 8, 0), new fontDesc(1059, 20, 227, 7, 10, 1, 4, 8, 0), new fontDesc(1067, 37, 227, 6, 10, 1, 4, 8, 0), new fontDesc(1051, 53, 227, 6, 10, 1, 4, 8, 0), new fontDesc(1061, 69, 227, 6, 10, 1, 4, 8, 0), 
		new fontDesc(1053, 85, 227, 6, 10, 1, 4, 8, 0), new fontDesc(1064, 100, 227, 7, 10, 1, 4, 8, 0), new fontDesc(1052, 117, 227, 6, 10, 1, 4, 8, 0), new fontDesc(1046, 132, 227, 7, 10, 1, 4, 8, 0), new fontDesc(1043, 149, 227, 6, 10, 1, 4, 8, 0), new fontDesc(1070, 165, 227, 6, 10, 1, 4, 8, 0), new fontDesc(1065, 180, 226, 8, 12, 0, 4, 8, 0), new fontDesc(1063, 197, 227, 6, 10, 1, 4, 8, 0), new fontDesc(1047, 213, 227, 6, 10, 1, 4, 8, 0), new fontDesc(1049, 229, 225, 6, 13, 1, 1, 8, 0), new fontDesc(1062, 244, 226, 7, 12, 1, 4, 8, 0), new fontDesc(1060, 4, 242, 7, 11, 1, 3, 8, 0), 
		new fontDesc(218, 21, 241, 6, 14, 1, 0, 8, 0), new fontDesc(161, 39, 243, 1, 10, 4, 4, 8, 0), new fontDesc(205, 53, 241, 5, 14, 2, 0, 8, 0), new fontDesc(350, 69, 242, 6, 12, 1, 4, 8, 0), new fontDesc(304, 85, 241, 5, 14, 2, 0, 8, 0), new fontDesc(286, 101, 241, 6, 14, 1, 0, 8, 0), new fontDesc(32, 0, 0, 0, 0, 1, 0, 8, 0)
	 };

	public int fontHeight
	{
		get
		{
			return this.m_fontHeight;
		}
		set
		{
			this.m_fontHeight = Mathf.Max(1, value);
		}
	}

	public string messageId
	{
		get
		{
			return this.m_messageId;
		}
		set
		{
			this.m_messageId = value;
		}
	}

	public float wordDuration
	{
		get
		{
			return this.m_wordDuration;
		}
		set
		{
			this.m_wordDuration = Mathf.Max(0f, value);
		}
	}

	public float changeDuration
	{
		get
		{
			return this.m_changeDuration;
		}
		set
		{
			this.m_changeDuration = Mathf.Max(0f, value);
		}
	}

	public float gapSize
	{
		get
		{
			return this.m_gapSize;
		}
		set
		{
			this.m_gapSize = Mathf.Max(0f, value);
		}
	}

	/// <summary>
	/// Returns an empty string once the index is past the last word, so FormWord then places no
	/// letter drones and sends every drone to idle spots.
	/// </summary>
	private string m_currentWord
	{
		get
		{
			if (this.m_currentWordIndex < this.m_words.Length)
			{
				return this.m_words[this.m_currentWordIndex];
			}
			return string.Empty;
		}
	}

	/// <summary>
	/// Dictionary.Add throws on a repeated key, so each character code may appear only once in the
	/// table.
	/// </summary>
	private void initFontDescDictionary()
	{
		this.m_dictFontDesc = new Dictionary<int, fontDesc>();
		for (int i = 0; i < this.fontDesciptions.Length; i++)
		{
			this.m_dictFontDesc.Add(this.fontDesciptions[i].m_unicode, this.fontDesciptions[i]);
		}
	}

	private void Awake()
	{
		this.m_swarm = base.GetComponent<Swarm>();
		string strMessage = LanguageManager.GetText(this.messageId);
		if (strMessage != null)
		{
			// Splits on the space character only, so other whitespace stays inside a word.
			this.m_words = strMessage.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		}
		// The dictionary must exist before the loop below, because CountWord looks glyphs up in
		// it.
		this.initFontDescDictionary();
		// For example, if one word lights 40 texels and another lights 55, m_maxWordSize ends at
		// 55 and the swarm gets 55 drones.
		for (int i = 0; i < this.m_words.Length; i++)
		{
			int nWordSize = this.CountWord(this.m_words[i]);
			if (nWordSize > this.m_maxWordSize)
			{
				this.m_maxWordSize = nWordSize;
			}
		}
		// Uses Unity's object test, which is false when the component is missing or destroyed.
		if (this.m_swarm)
		{
			this.m_swarm.droneCount = this.m_maxWordSize;
		}
		// The base Awake runs only after the swarm has been sized.
		base.Awake();
	}

	/// <summary>
	/// Places one drone on each lit texel of the word's glyphs, laid out in the camera's plane and
	/// centred on the object, then sends the remaining drones to the swarm's landing positions.
	/// </summary>
	private void FormWord(string word)
	{
		AkSoundEngine.PostEvent("Play_chantflies_word_form", base.gameObject);
		int nDroneIndex = 0;
		// The camera is read again on every call; if App.camera is null, the last camera found is
		// kept.
		if (App.camera != null)
		{
			this.m_camera = App.camera.camera;
		}
		// Without a camera or font texture no drone is placed on a letter (nDroneIndex stays 0), so the
		// loop below sends every drone to its idle landing spot.
		if ((this.m_camera != null) && (this.m_fontTexture != null))
		{
			// Both steps follow the camera's axes, so the word faces the camera whichever way it
			// is turned.
			Vector3 vecRightStep = this.m_camera.transform.right * this.gapSize;
			Vector3 vecDownStep = -this.m_camera.transform.up * this.gapSize;
			int nWordWidth = 0;
			for (int i = 0; i < word.Length; i++)
			{
				// Every character after the first adds a one-column gap, even one that has no
				// table entry. Widths 6 and 4 give 6 + 1 + 4 = 11 columns.
				if (i > 0)
				{
					nWordWidth++;
				}
				int nCharCode = word[i];
				if (this.m_dictFontDesc.ContainsKey(nCharCode))
				{
					fontDesc desc = this.m_dictFontDesc[nCharCode];
					nWordWidth += desc.m_width;
				}
			}
			Vector3 vecPenPosition;
			if (Swarm.UseOldSwarm)
			{
				// Moves the pen back by half the word width and up by half the font height. With
				// 11 columns, height 16 and gap 0.1, it starts 0.5 units left and 0.75 units up of
				// the object's position.
				vecPenPosition = base.transform.position - ((vecRightStep * ((float) (nWordWidth - 1))) * 0.5f) - ((vecDownStep * ((float) (this.fontHeight - 1))) * 0.5f);
			}
			else
			{
				// This branch leaves out the object's position, so it yields an offset from the
				// object rather than a world point.
				vecPenPosition = ((-vecRightStep * ((float) (nWordWidth - 1))) * 0.5f) - ((vecDownStep * ((float) (this.fontHeight - 1))) * 0.5f);
			}
			for (int j = 0; j < word.Length; j++)
			{
				int nCharCode = word[j];
				if (this.m_dictFontDesc.ContainsKey(nCharCode))
				{
					fontDesc desc = this.m_dictFontDesc[nCharCode];
					int nGlyphX = desc.m_x;
					int nGlyphY = desc.m_y;
					// Scans width + 1 columns and height + 1 rows, one more of each than the glyph
					// size, the same as CountWord, so the two counts agree.
					for (int k = 0; k < (desc.m_height + 1); k++)
					{
						for (int m = 0; m < (desc.m_width + 1); m++)
						{
							int nTexelX = nGlyphX + m;
							// Turns the top-based glyph y into the bottom-based row that GetPixel
							// uses. With a texture 256 high and a glyph at y 35, row k = 0 reads
							// texel row 221.
							int nTexelY = this.m_fontTexture.height - (nGlyphY + k);
							Color pixel = this.m_fontTexture.GetPixel(nTexelX, nTexelY);
							if (pixel.r > 0f)
							{
								// Drones are assigned in reading order, left to right within a row
								// and rows top to bottom. Lit texels get 1 as the last argument;
								// idle drones below get 0.5.
								this.m_swarm.LandDrone(nDroneIndex, vecPenPosition + (vecRightStep * ((float) m)) + (vecDownStep * ((float) k)), 1f);
								nDroneIndex++;
							}
						}
					}
					// Advances the pen by width + 1 steps only for characters found in the table.
					vecPenPosition += vecRightStep * ((float) (desc.m_width + 1));
					continue;
				}
			}
		}
		// Drones left over after the letters take landing positions from 0 upward. For a 55-drone
		// swarm where a word used 40, drones 40 to 54 go to positions 0 to 14.
		for (int n = 0, count = this.m_swarm.droneCount - nDroneIndex; n < count; n++)
		{
			Vector3 landingPosition = this.m_swarm.GetLandingPosition(n % this.m_swarm.droneCount);
			this.m_swarm.LandDrone(nDroneIndex + n, landingPosition, 0.5f);
		}
	}

	/// <summary>
	/// Counts lit texels exactly as FormWord would place drones: same glyph lookup, same width + 1
	/// by height + 1 scan, same red-above-zero test. Characters without a table entry add nothing.
	/// </summary>
	private int CountWord(string word)
	{
		int nPixelCount = 0;
		for (int i = 0; i < word.Length; i++)
		{
			int nCharCode = word[i];
			if (this.m_dictFontDesc.ContainsKey(nCharCode))
			{
				fontDesc desc = this.m_dictFontDesc[nCharCode];
				int nGlyphX = desc.m_x;
				int nGlyphY = desc.m_y;
				for (int j = 0; j < (desc.m_height + 1); j++)
				{
					for (int k = 0; k < (desc.m_width + 1); k++)
					{
						int nTexelX = nGlyphX + k;
						int nTexelY = this.m_fontTexture.height - (nGlyphY + j);
						Color pixel = this.m_fontTexture.GetPixel(nTexelX, nTexelY);
						if (pixel.r > 0f)
						{
							nPixelCount++;
						}
					}
				}
				continue;
			}
		}
		return nPixelCount;
	}

	/// <summary>
	/// Clears the sequence flag before the base Start runs, then starts the ambient flies loop,
	/// which Update later swaps for the ethereal loop while a chant lasts.
	/// </summary>
	private void Start()
	{
		this.m_formingWords = false;
		base.Start();
		AkSoundEngine.PostEvent("Play_chantflies_flies_loop", base.gameObject);
	}

	/// <summary>
	/// Works in two stages each frame. First it checks whether a chant has started or ended and
	/// starts or stops the word sequence to match. Then, while a sequence runs, it counts the word
	/// timer down.
	/// </summary>
	private void Update()
	{
		OOBB playerRange = null;
		if (App.Player != null)
		{
			if (App.Player is Abe)
			{
				playerRange = App.abe.m_cPossessionRange;
			}
			else if (App.Player is AbeElum)
			{
				playerRange = App.abe.m_cAbeElum.m_cPossessionRange;
			}
			if (playerRange != null)
			{
				// A chant counts only if the event fired and this object lies inside the
				// possession range of whichever character the player controls.
				if (EventEar.GetInstance().CheckEvent(EventEar.Event.AbeChanting) && playerRange.Contains(base.transform.position))
				{
					if (!this.m_chanting)
					{
						this.m_chanting = true;
						// If a sequence is still running, FormWords does nothing. After the last
						// word, m_chanting stays true, so the words restart only after the chant
						// ends and begins again.
						this.FormWords();
						AkSoundEngine.PostEvent("Set_volume_chantflies", base.gameObject);
						AkSoundEngine.PostEvent("Stop_chantflies_flies_loop", base.gameObject);
						AkSoundEngine.PostEvent("Play_chantflies_ethereal_loop", base.gameObject);
						if (App.getInstance().m_Abe)
						{
							AkSoundEngine.PostEvent("Set_Voice_Volume_abe_chant", App.getInstance().m_Abe.gameObject);
						}
					}
				}
				else if (this.m_chanting)
				{
					this.m_chanting = false;
					this.StopFormingWords();
					AkSoundEngine.PostEvent("Reset_volume_chantflies", base.gameObject);
					AkSoundEngine.PostEvent("Stop_chantflies_ethereal_loop", base.gameObject);
					AkSoundEngine.PostEvent("Play_chantflies_flies_loop", base.gameObject);
				}
			}
		}
		if (this.m_formingWords)
		{
			// With the defaults, a word stays formed from 4 s down to 1 s, the drones launch every
			// frame from 1 s down to 0 s, and below zero the next word forms.
			this.m_wordTimer -= Time.deltaTime;
			if (this.m_wordTimer < 0f)
			{
				this.m_currentWordIndex++;
				if (this.m_currentWordIndex < this.m_words.Length)
				{
					this.FormWord(this.m_currentWord);
					// The timer is reset to the full cycle rather than to a value carried over
					// from the overshoot.
					this.m_wordTimer = this.wordDuration + this.changeDuration;
				}
				else
				{
					// Reached when the index passes the last word. The dissolve sound plays and
					// the sequence stops, which launches every drone.
					AkSoundEngine.PostEvent("Play_chantflies_word_dissolve", base.gameObject);
					this.StopFormingWords();
				}
			}
			else if (this.m_wordTimer < this.changeDuration)
			{
				this.m_swarm.LaunchAll();
			}
		}
	}

	/// <summary>
	/// Starts the sequence at the first word, forms it right away and begins the fade-in timer. The
	/// guard keeps a running sequence from being restarted.
	/// </summary>
	private void FormWords()
	{
		if (!this.m_formingWords)
		{
			this.m_formingWords = true;
			this.m_currentWordIndex = 0;
			this.FormWord(this.m_currentWord);
			this.m_wordTimer = this.wordDuration + this.changeDuration;
			this.m_bFadeNonIdleFliesIn = true;
			this.m_bFadeNonIdleFliesOut = false;
			this.m_cNonIdleFliesFadeTimer.Start(this.m_fFadeTime);
		}
	}

	/// <summary>
	/// Ends the sequence from any point, launches every drone and starts the fade-out timer. It
	/// runs both when a chant stops and when the last word is done.
	/// </summary>
	private void StopFormingWords()
	{
		this.m_formingWords = false;
		this.m_swarm.LaunchAll();
		this.m_bFadeNonIdleFliesIn = false;
		this.m_bFadeNonIdleFliesOut = true;
		this.m_cNonIdleFliesFadeTimer.Start(this.m_fFadeTime);
	}

	/// <summary>
	/// Returns false only while a word sequence runs, so the object is not switched off in the
	/// middle of spelling.
	/// </summary>
	public bool IsOkayToTemporarilyDeactivate()
	{
		bool bOkay = true;
		if (this.m_formingWords)
		{
			bOkay = false;
		}
		return bOkay;
	}

	/// <summary>
	/// Always returns the fixed radius 1.2.
	/// </summary>
	public float GetDeactivateRadius()
	{
		return 1.2f;
	}

	/// <summary>
	/// Describes one glyph in the font texture: its character code, its rectangle with y counted
	/// from the top of the texture, and the layout values of offsets, advance and page.
	/// </summary>
	private struct fontDesc
	{
		public int m_unicode;
		public int m_x;
		public int m_y;
		public int m_width;
		public int m_height;
		public int m_xoffset;
		public int m_yoffset;
		public int m_xadvance;
		public int m_page;
		public fontDesc(int unicode, int x, int y, int width, int height, int xoffset, int yoffset, int xadvance, int page)
		{
			this.m_unicode = unicode;
			this.m_x = x;
			this.m_y = y;
			this.m_width = width;
			this.m_height = height;
			this.m_xoffset = xoffset;
			this.m_yoffset = yoffset;
			this.m_xadvance = xadvance;
			this.m_page = page;
		}
	}
}
