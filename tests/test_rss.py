# The RSS feed, on a site of its own: the articles it lists are the ones this module adds.
import re
import xml.etree.ElementTree as ET


def test_rss_lists_newest_articles(site):
    s = site.admin()
    site.category(s, "新闻")
    site.category(s, "技术")
    site.article(s, 1, "Tom & Jerry", author="甲", description="简介")
    site.article(s, 2, "第二篇", author="乙")
    channel = ET.fromstring(site.get(site.browser(), "/rss.ashx").content).find("channel")
    assert channel.findtext("title") == "Gblog"
    items = channel.findall("item")
    assert [i.findtext("title") for i in items] == ["第二篇", "Tom & Jerry"]
    site_url = re.search(r'key="SiteUrl" value="([^"]*)/"', site.file("web.config")).group(1)
    for item, path in zip(items, ["/html/2/view_2.html", "/html/1/view_1.html"]):
        assert item.findtext("link") == site_url + path
        assert "<title>" + item.findtext("title") + " - Gblog</title>" in site.get(s, path).text
