/*
 * Declares the callback a networked object implements to write or read its state through a Photon
 * stream.
 */
using UnityEngine;

public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}
