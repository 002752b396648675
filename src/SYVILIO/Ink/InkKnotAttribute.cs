/*
 * Tags a field with the name of another field that holds its Ink story.
 */
using System;
using UnityEngine;

namespace SYVILIO.Ink
{
    public class InkKnotAttribute: Attribute
    {
        public string storyPropertyName;

        public InkKnotAttribute(string storyPropertyName)
        {
            this.storyPropertyName = storyPropertyName;
        }
    }
}
