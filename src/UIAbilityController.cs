/*
 * Shows one ability's icon and animates it refilling over the ability's active time plus its
 * cooldown.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIAbilityController : MonoBehaviour
{
    [SerializeField] private Image _image;
    [SerializeField] private Image _background;

    private AbilityParameters _abilityParameters;

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void SetAbilityParameters(AbilityParameters parameters)
    {
        _abilityParameters = parameters;
        _image.sprite = _abilityParameters.Sprite;
        // The same sprite goes on both images, so the unfilled part of the icon shows against its
        // own background copy.
        _background.sprite = _abilityParameters.Sprite;
    }

    public void OnCooldown()
    {
        if (_image == null)
        {
            return;
        }
        _image.fillAmount = 0;
        // For example, Time 0.5 and CooldownTime 1 give a 1.4 s fill from empty to full; Play is
        // needed because DOTween's default autoplay is set to none elsewhere.
        _image.DOFillAmount(1, (_abilityParameters.CooldownTime + _abilityParameters.Time) - 0.1f).Play();
    }

    private void ResetProgress()
    {
        
    }
}
