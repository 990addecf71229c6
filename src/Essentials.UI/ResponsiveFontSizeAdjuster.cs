/*
 * Sets every listed Text to a phone or a tablet font size, chosen from the type
 * DeviceTypeEvaluator stored. The size is applied in Awake and again whenever Screen.orientation
 * changes, the only trigger checked each frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Essentials.UI
{
    public sealed class ResponsiveFontSizeAdjuster : MonoBehaviour
    {
        [SerializeField] 
        private List<Text> _text = new List<Text>();
        [SerializeField] 
        private int _tabletFontSize;
        [SerializeField] 
        private int _mobileFontSize;

        private ScreenOrientation _currentOrientation;

        private void Awake()
        {
            _currentOrientation = Screen.orientation;
            UpdateFont(DeviceTypeEvaluator.ActualType == DeviceType.PHONE_PORTRAIT ? _mobileFontSize : _tabletFontSize);
        }

        private void Update()
        {
            if (_currentOrientation != Screen.orientation)
            {
                _currentOrientation = Screen.orientation;
                UpdateFont(DeviceTypeEvaluator.ActualType == DeviceType.PHONE_PORTRAIT ? _mobileFontSize : _tabletFontSize);
            }
        }

        /// <summary>
        /// Every entry in the list must be a live Text, since each one is assigned without a check.
        /// </summary>
        private void UpdateFont(int size) =>
            _text.ForEach(t => t.fontSize = size);
    }
}
