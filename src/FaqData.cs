/*
 * Editor-authored FAQ content, which can be created from the asset menu. It holds categories, and
 * each category has a multiline title and a list of parts. A part has a type, title, body, tag and
 * link buttons. All lists start empty, not null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class FaqData : ScriptableObject
{
    [Serializable]
    public class Category
    {
        [Multiline]
        public string _title;
        public List<SectionPart> _parts = new List<SectionPart>();
    }

    [Serializable]
    public class SectionPart
    {
        public enum PartType
        {
            Question,
        }
        public PartType _type;
        [Multiline]
        public string _title;
        [Multiline]
        public string _body;
        public string _tag;
        public List<LinkButton.Data> _links = new List<LinkButton.Data>();
    }

    public List<Category> _categories = new List<Category>();
}
