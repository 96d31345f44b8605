/*
 * Defines a contract for an element that can appear instantly or animate in and out.
 */
using UnityEngine;

namespace LorleMex 
{
    public interface ICsIAPAnimation 
	{
        void ShowImmediately();
        void AnimateIn();
        void AnimateOut();
    }
}
