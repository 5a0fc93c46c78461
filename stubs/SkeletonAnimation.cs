// Stand-in for Spine's SkeletonAnimation component: the scripts only show and hide its object.
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour
{
}
