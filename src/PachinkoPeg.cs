using UnityEngine;

public class PachinkoPeg : PachinkoPegGroupObject
{
    public SD_MaterialFX _ballMaterialFX;

    // play particle / shock effect on peg wherever there is a collision
    void OnCollisionEnter2D(Collision2D coll)
    {
        if (_ballMaterialFX != null)
        {
            _ballMaterialFX.SetValue();
        }
    }
}
